using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// Fixed looks from the position given to Add along its direction;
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
        Viewport viewport;
        Vector3 direction = Vector3.Forward;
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
        /// Sets the camera at a position looking along a direction, with its lens.
        /// </summary>
        public void Add(string name, Vector3 position, Vector3 direction, float field_of_view, float near_plane, float far_plane)
        {
            this.direction = direction;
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
            else
            {
                view = Matrix.CreateLookAt(Position, Position + direction, Vector3.Up);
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
            TargetObject = null;
        }
    }
}
