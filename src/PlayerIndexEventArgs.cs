/*
 * Event data carrying the PlayerIndex of the controller that raised an event, exposed through a
 * read-only property.
 */
using System;
using Microsoft.Xna.Framework;

namespace Orbitroid
{
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;


        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }


        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
