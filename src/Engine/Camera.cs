using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// Fixed looks from the position of the camera added last along its direction;
    /// Orbit follows the target object from OrbitDistance behind it, turned by RotationMatrix.
    /// </summary>
    public enum CameraType
    {
        Fixed,
        Orbit
    }

    /// <summary>
    /// The camera of the game: it gives the view and the projection.
    /// </summary>
    public class Camera
    {
        struct CameraData
        {
            public string name;
            public Vector3 position;
            public Vector3 direction;
            public float fieldOfView;
            public float nearPlane;
            public float farPlane;
        }

        Viewport viewport;
        List<CameraData> cameras = new List<CameraData>();
        Matrix view = Matrix.Identity;
        float nearPlane = 1f;
        float farPlane = 100000f;

        public CameraType Type;
        public Vector3 Position;
        public BaseModel TargetObject;
        public Matrix RotationMatrix = Matrix.Identity;
        public float OrbitDistance = 2800f;
        public float FieldOfView = MathHelper.PiOver4;
        public bool MotionBlend;

        public Camera(Viewport viewport)
        {
            this.viewport = viewport;
        }

        /// <summary>
        /// Adds a camera at a position looking along a direction, and makes it the current one.
        /// </summary>
        public void Add(string name, Vector3 position, Vector3 direction, float field_of_view, float near_plane, float far_plane)
        {
            CameraData data;
            data.name = name;
            data.position = position;
            data.direction = direction;
            data.fieldOfView = field_of_view;
            data.nearPlane = near_plane;
            data.farPlane = far_plane;
            cameras.Add(data);

            Position = position;
            FieldOfView = field_of_view;
            nearPlane = near_plane;
            farPlane = far_plane;
        }

        public void Update(GameTime gameTime)
        {
            if (Type == CameraType.Orbit && TargetObject != null)
            {
                Vector3 position = TargetObject.Position + Vector3.Transform(Vector3.Backward * OrbitDistance, RotationMatrix);

                // with motion blend the camera reaches its place smoothly
                if (MotionBlend)
                    Position = Vector3.Lerp(Position, position, Math.Min(1, (float)gameTime.ElapsedGameTime.TotalMilliseconds / 100f));
                else
                    Position = position;

                view = Matrix.CreateLookAt(Position, TargetObject.Position, RotationMatrix.Up);
            }
            else if (cameras.Count > 0)
            {
                CameraData data = cameras[cameras.Count - 1];
                view = Matrix.CreateLookAt(Position, Position + data.direction, Vector3.Up);
            }
        }

        public Matrix GetView()
        {
            return view;
        }

        public Matrix GetProjection()
        {
            return Matrix.CreatePerspectiveFieldOfView(FieldOfView, viewport.AspectRatio, nearPlane, farPlane);
        }

        public void Dispose()
        {
            cameras.Clear();
            TargetObject = null;
        }
    }
}
