/*
 * Persists and restores one record of player name, top score and top level in a file inside a
 * storage container. Save and Load delegate to DoSaveGame and DoLoadGame. Each opens the
 * container, writes or reads string, int, int in the same order, and disposes the container. The
 * dataSaved and dataLoaded flags make each operation run once; later calls return early until Init
 * clears them.
 */
using System;
using System.Linq;

namespace Orbitroid
{
    static class SaveGame 
    {
        static string saveGameFilename = "orbitroid.sav";
        private static SaveGameData dataSave;
        private static SaveGameData dataLoad;
        public static bool dataLoaded;   // flag: I loaded data
        public static bool dataSaved;   // flag: I saved data

        private static Microsoft.Xna.Framework.PlayerIndex playerIndex;

        private static bool GuideShown = false;

      

        // gestione salvataggio gioco
        private static IAsyncResult result;
        /// <summary>
        /// Restores defaults (null name, score 0, level 1) and clears both flags, so the next Save
        /// or Load touches the file again.
        /// </summary>
        static public void Init()
        {
            dataLoad.PlayerName = null;
            dataLoad.TopScore = 0;
            dataLoad.TopLevel = 1;
            dataLoaded = false;
            dataSaved = false;


            GuideShown = false;
        }
      
        public static bool Save(Microsoft.Xna.Framework.Storage.StorageDevice storage_device, SaveGameData data)
        {
            dataSave = data;
            return DoSaveGame(storage_device);
        }
        public static void Load(Microsoft.Xna.Framework.Storage.StorageDevice storage_device)
        {
            DoLoadGame(storage_device);
        }
        public static SaveGameData GetDataLoaded()
        {
            return dataLoad;
        }

        static bool DoSaveGame(Microsoft.Xna.Framework.Storage.StorageDevice device)
        {
            // Once a save has succeeded, later calls report success without writing; new data
            // passed to Save waits in dataSave until Init clears the flag.
            if (dataSaved)
                return true;

            if (device == null)
                return false;

            // Open a storage container.
           
                Microsoft.Xna.Framework.Storage.StorageContainer container = null;

                string filename;
                
                try
                {
                    // If the container cannot be opened, the save returns false and dataSaved
                    // stays unchanged.
                    container =
                    device.OpenContainer("OrbitroidStorage");

                filename = container.Path;
                }
                catch
                {
                    device = null;
                    return false;
                }

               

                string filePath = System.IO.Path.Combine(filename, saveGameFilename);

                System.IO.FileStream stream = null;

                System.IO.BinaryWriter writer;
                // Open the file, creating it if necessary
                try
                {

                    // FileMode.Create truncates any earlier save, so the file holds only the
                    // latest record.
                    stream = System.IO.File.Open(filePath, System.IO.FileMode.Create);

                    writer = new System.IO.BinaryWriter(stream);

                    // Write the data.
                    writer.Write(dataSave.PlayerName);
                    // The write order (name, score, level) must match the reads in DoLoadGame. A
                    // null PlayerName makes BinaryWriter.Write throw, which lands in the catch and
                    // fails the save.
                    writer.Write(dataSave.TopScore);
                    writer.Write(dataSave.TopLevel);

                    writer = null;

                    stream.Close();

                    dataSaved = true;
                }
                catch
                {
                    // On a write error, device is set to null, which the final check turns into a
                    // false result.
                    if (stream != null)
                        stream.Close();
                    dataSaved = false;

                    device = null;
                }



                if (container != null)
                    container.Dispose();

           

            if (device == null)
                return false;
            return true;
        }


        
        public static void DoLoadGame(Microsoft.Xna.Framework.Storage.StorageDevice device)
        {
            if (dataLoaded)
                return;

            if (device == null)
                return;





            // Open a storage container.

            Microsoft.Xna.Framework.Storage.StorageContainer container = null;

            string filename;

            try
            {
                container =
                device.OpenContainer("OrbitroidStorage");

                filename = container.Path;
            }
            catch
            {
                device = null;
                return;
            }


            // Set once the container opens, before the file check, so a missing file still counts
            // as loaded and later calls return early.
            dataLoaded = true;

          


            // Check to see whether the save exists.

            string filePath = System.IO.Path.Combine(filename, saveGameFilename);

            // With no save file yet, the defaults null name, score 0 and level 1 are used.
            if (!System.IO.File.Exists(filePath))
            {
                dataLoad.PlayerName = null;
                dataLoad.TopScore = 0;
                dataLoad.TopLevel = 1;

                if (container != null)
                    container.Dispose();

                return;
            }

            System.IO.FileStream stream = null;
            try
            {

                // Open the file.
                stream = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                // Read the data from the file. Copy to a new BinaryReader.
                System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);

                

                // Read the data.
                dataLoad.PlayerName = reader.ReadString();
                dataLoad.TopScore = reader.ReadInt32();
                dataLoad.TopLevel = reader.ReadInt32();

                reader = null;

                // Close the file.
                stream.Close();
            }
            catch
            {
                if (stream != null)
                    stream.Close();
                // A read failure resets to defaults and clears both flags through Init, so a later
                // Load retries the file.
                Init();

                device = null;
            }

            if (container != null)
                container.Dispose();

        }
    }
}
