using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Orbitroid
{
    /// <summary>
    /// Bounding-volume and ray tests between models. Methods named CheckAndResponse also move c1.
    /// Spheres and boxes are taken per mesh, so index m of each array matches mesh m.
    /// </summary>
    class Collisions
    {        
        /// <summary>
        /// Field order and size must match each vertex in the buffer: GetData copies raw vertices
        /// into this struct, so the position is read from the first 12 bytes.
        /// </summary>
        private struct VertexPositionNormal
        {
            public Vector3 Position;
            public Vector3 Normal;
        }

        #region CheckAndResponse

        /// <summary>
        /// Tests every mesh sphere of c1 against every mesh sphere of c2. Returns true if any pair
        /// overlaps. Only c1 is moved in response.
        /// </summary>
        public bool CheckAndResponse(BaseModel c1, BaseModel c2)
        {//bounding sphere

            Model c1Model = c1.GetModel();
            Model c2Model = c2.GetModel();
            BoundingSphere boundingSphereC2;
            BoundingSphere[] c1BoundingSphere = c1.GetBoundingSphere();
            BoundingSphere[] c2BoundingSphere = c2.GetBoundingSphere();

            c1.CollisionDetected = false;
            c2.CollisionDetected = false;

            int meshID1 = -1;

            // Every slot is reset to -1 before testing, so entries left from an earlier call never
            // look like current hits.
            for (int i = 0; i < c1.CollisionData.LastobjCollideMeshIndex.Length; i++)
            {
                c1.CollisionData.LastobjCollideMeshIndex[i] = -1;
            }
            for (int i = 0; i < c2.CollisionData.LastobjCollideMeshIndex.Length; i++)
            {
                c2.CollisionData.LastobjCollideMeshIndex[i] = -1;
            }

            for (int m1 = 0; m1 < c1Model.Meshes.Count; m1++)
            {
                BoundingSphere boundingSphereCS1 = c1BoundingSphere[m1];
                for (int m2 = 0; m2 < c2Model.Meshes.Count; m2++)
                {
                    boundingSphereC2 = c2BoundingSphere[m2];
                    if (boundingSphereCS1.Intersects(boundingSphereC2))
                    {
                        // meshID1 counts overlapping mesh pairs. The first pair gets index 0, so
                        // -1 still means no hit once the loops finish.
                        meshID1 += 1;

                        // The response runs only for the first overlapping pair. If c1 touches c2
                        // with several meshes, it is stepped back and reversed once, not once per
                        // pair.
                        if (meshID1 == 0)
                        {
                            // Undoing one step of velocity returns c1 to its previous position.
                            // Negating the velocity makes it bounce, so a velocity of (1,0,-2)
                            // becomes (-1,0,2). c2 is never moved.
                            c1.Position -= c1.Velocity;
                            c1.Velocity = -c1.Velocity;
                        }
                        c1.CollisionDetected = true;
                        c2.CollisionDetected = true;

                        c1.CollisionObject = c2;
                        // Slot k holds the c2 mesh for the k-th overlapping pair.
                        // CollisionMeshIndex must have room for every pair that can overlap in one
                        // call.
                        c1.CollisionMeshIndex[meshID1] = m2;

                        c2.CollisionObject = c1;
                        c2.CollisionMeshIndex[meshID1] = m1;
                    }
                }

            }

            // The backup runs whether or not anything overlapped.
            c1.CollisionDataBackup();
            c2.CollisionDataBackup();

            if (meshID1 >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests c1's mesh spheres against c2's mesh boxes. On the first hit, c1 is stepped back
        /// one velocity step and its velocity is reversed.
        /// </summary>
        public bool CheckAndResponseFloorBS_BB(BaseModel c1, BaseModel c2)
        {//bounding sphere

            Model c1Model = c1.GetModel();
            Model c2Model = c2.GetModel();
            BoundingBox boundingBoxC2;
            BoundingSphere[] c1BoundingSphere = c1.GetBoundingSphere();
            BoundingBox[] c2BoundingBox = c2.GetBoundingBox();

            c1.CollisionDetected = false;
            c2.CollisionDetected = false;
            
            int meshID1 = -1;
            
            for (int i = 0; i < c1.CollisionData.LastobjCollideMeshIndex.Length; i++)
            {
                c1.CollisionData.LastobjCollideMeshIndex[i] = -1;
            }
            for (int i = 0; i < c2.CollisionData.LastobjCollideMeshIndex.Length; i++)
            {
                c2.CollisionData.LastobjCollideMeshIndex[i] = -1;
            }

            for (int m1 = 0; m1 < c1Model.Meshes.Count; m1++)
            {
                BoundingSphere boundingSphereCS1 = c1BoundingSphere[m1];
                for (int m2 = 0; m2 < c2Model.Meshes.Count; m2++)
                {
                    boundingBoxC2 = c2BoundingBox[m2];
                    if (boundingSphereCS1.Intersects(boundingBoxC2))
                    {
                        meshID1 += 1;

                        // The response is built on copies and written back only for the first hit,
                        // matching CheckAndResponse.
                        Vector3 position = c1.Position;
                        Vector3 velocity = c1.Velocity;
                        bool forwardUpBool = false;
                        if (boundingBoxC2.Max.Y > boundingSphereCS1.Center.Y)
                        {
                            forwardUpBool = true;
                        }
                        forwardUpBool = true;
                        if (forwardUpBool)
                        {
                            position.X -= c1.Velocity.X;
                        }
                        position.Y -= c1.Velocity.Y;
                        position.Z -= c1.Velocity.Z;
                        if (forwardUpBool)
                        {
                            velocity.X = -velocity.X;
                        }
                        velocity.Y = -velocity.Y;
                        velocity.Z = -velocity.Z;

                        if (meshID1 == 0)
                        {
                            c1.Position = position;
                            c1.Velocity = velocity;
                        }

                        c1.CollisionDetected = true;
                        c2.CollisionDetected = true;

                        c1.CollisionObject = c2;
                        c1.CollisionMeshIndex[meshID1] = m2;

                        c2.CollisionObject = c1;
                        c2.CollisionMeshIndex[meshID1] = m1;
                    }
                }

            }

            c1.CollisionDataBackup();
            c2.CollisionDataBackup();

            if (meshID1 >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests c1's boxes, moved ahead one velocity step, against c2's boxes. Position is never
        /// changed.
        /// </summary>
        public bool CheckAndResponseFloor(BaseModel c1, BaseModel c2)
        {//bounding box, bounding box

            Model c1Model = c1.GetModel();
            Model c2Model = c2.GetModel();
            BoundingBox boundingBoxC1;
            BoundingBox[] c1BoundingBox = c1.GetBoundingBox();
            BoundingBox[] c2BoundingBox = c2.GetBoundingBox();
            
            c1.CollisionDetected = false;
            c2.CollisionDetected = false;

            BoundingBox boundingBoxC2;
            
            int meshID1 = -1;
            
            for (int i = 0; i < c1.CollisionData.LastobjCollideMeshIndex.Length; i++)
            {
                c1.CollisionData.LastobjCollideMeshIndex[i] = -1;
            }
            
            for (int i = 0; i < c2.CollisionData.LastobjCollideMeshIndex.Length; i++)
            {
                c2.CollisionData.LastobjCollideMeshIndex[i] = -1;
            }

            for (int m1 = 0; m1 < c1Model.Meshes.Count; m1++)
            {
                boundingBoxC1 = c1BoundingBox[m1];
                // The box is shifted by one step of velocity, so the test looks at where c1 will
                // be next, before it overlaps. The stored boxes are not changed.
                boundingBoxC1.Max += c1.Velocity;
                boundingBoxC1.Min += c1.Velocity;

                for (int m2 = 0; m2 < c2Model.Meshes.Count; m2++)
                {
                    boundingBoxC2 = c2BoundingBox[m2];
                    if (boundingBoxC1.Intersects(boundingBoxC2))
                    {
                        meshID1 += 1;

                        c1.CollisionDetected = true;
                        c2.CollisionDetected = true;

                        c1.CollisionObject = c2;
                        c1.CollisionMeshIndex[meshID1] = m2;

                        c2.CollisionObject = c1;
                        c2.CollisionMeshIndex[meshID1] = m1;

                        // Each hit zeroes only the X velocity and leaves position alone. A
                        // velocity of (2,-1,3) becomes (0,-1,3).
                        Vector3 tempVelocity = new Vector3(0.0f, c1.Velocity.Y, c1.Velocity.Z);
                        c1.Velocity = tempVelocity;
                    }
                }

            }

            c1.CollisionDataBackup();
            c2.CollisionDataBackup();

            if (meshID1 >= 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region CheckNoResponse

        /// <summary>
        /// This overload only reports whether the sphere touches any c2 box. It clears c2's flag
        /// but never sets it or any collision data.
        /// </summary>
        public bool CheckFloor(BoundingSphere c1BoundingSphere, BaseModel c2)
        {//bounding sphere, bounding box

            Model c2Model = c2.GetModel();
            BoundingBox[] c2BoundingBox = c2.GetBoundingBox();
            
            c2.CollisionDetected = false;

            BoundingBox boundingBoxC2;

            for (int m2 = 0; m2 < c2Model.Meshes.Count; m2++)
            {
                boundingBoxC2 = c2BoundingBox[m2];
                if (c1BoundingSphere.Intersects(boundingBoxC2))
                {
                    return true;

                }
            }

            return false;
        }

        /// <summary>
        /// Reports whether the given box touches any mesh box of c2. No collision data is written.
        /// </summary>
        public bool CheckFloor(BoundingBox c1BoundingBox, BaseModel c2)
        {//bounding box, bounding box

            Model c2Model = c2.GetModel();
            BoundingBox[] c2BoundingBox = c2.GetBoundingBox();
            
            c2.CollisionDetected = false;

            BoundingBox boundingBoxC2;

            for (int m2 = 0; m2 < c2Model.Meshes.Count; m2++)
            {
                boundingBoxC2 = c2BoundingBox[m2];
                if (c1BoundingBox.Intersects(boundingBoxC2))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same predictive box test as CheckAndResponseFloor. It stops at the first overlapping
        /// pair and changes no velocity.
        /// </summary>
        public bool CheckFloor(BaseModel c1, BaseModel c2)
        {//bounding box, bounding box

            Model c1Model = c1.GetModel();
            Model c2Model = c2.GetModel();
            BoundingBox boundingBoxC1;
            BoundingBox[] c1BoundingBox = c1.GetBoundingBox();
            BoundingBox[] c2BoundingBox = c2.GetBoundingBox();
            
            c1.CollisionDetected = false;
            c2.CollisionDetected = false;

            BoundingBox boundingBoxC2;

            for (int m1 = 0; m1 < c1Model.Meshes.Count; m1++)
            {
                boundingBoxC1 = c1BoundingBox[m1];
                boundingBoxC1.Max += c1.Velocity;
                boundingBoxC1.Min += c1.Velocity;

                for (int m2 = 0; m2 < c2Model.Meshes.Count; m2++)
                {
                    boundingBoxC2 = c2BoundingBox[m2];
                    if (boundingBoxC1.Intersects(boundingBoxC2))
                    {
                        c1.CollisionDetected = true;
                        c2.CollisionDetected = true;

                        c1.CollisionObject = c2;
                        // Slot 0 is always used because the method returns at the first
                        // overlapping pair.
                        c1.CollisionMeshIndex[0] = m2;

                        c2.CollisionObject = c1;
                        c2.CollisionMeshIndex[0] = m1;

                        // Returning here skips the backup calls below, so they run only when
                        // nothing overlapped.
                        return true;    
                    }
                }

            }
            c1.CollisionDataBackup();
            c2.CollisionDataBackup();
            return false;
        }
        
        /// <summary>
        /// Sphere test that skips inactive models and meshes. It records every overlapping pair
        /// without moving either model.
        /// </summary>
        public bool Check_BS_BS(BaseModel c1, BaseModel c2)
        {//bounding sphere

            // An inactive model never collides, and its flags and collision data are left as they
            // were.
            if (!c1.active || !c2.active) { return false; }

            bool forceGo = false;

            Model c1Model = c1.GetModel();
            Model c2Model = c2.GetModel();
            BoundingSphere boundingSphereC2;
            BoundingSphere[] c1BoundingSphere = c1.GetBoundingSphere();
            BoundingSphere[] c2BoundingSphere = c2.GetBoundingSphere();

            c1.CollisionDetected = false;
            c2.CollisionDetected = false;

            int meshID1 = -1;

            for (int i = 0; i < c2.CollisionData.LastobjCollideMeshIndex.Length; i++)
            {
                c1.CollisionData.LastobjCollideMeshIndex[i] = -1;
                c2.CollisionData.LastobjCollideMeshIndex[i] = -1;
            }

            // MeshCollide holds one flag per mesh and is cleared here. It then marks every mesh
            // that touched something on this call, not just the first one.
            for (int i = 0; i < c1.CollisionData.MeshCollide.Length; i++)
            {
                c1.CollisionData.MeshCollide[i] = false;
            }

            for (int i = 0; i < c2.CollisionData.MeshCollide.Length; i++)
            {
                c2.CollisionData.MeshCollide[i] = false;
            }

            for (int m1 = 0; m1 < c1Model.Meshes.Count; m1++)
            {
                // Inactive meshes on either side are skipped, so they can neither hit nor be hit.
                if (c1.GetMeshActive(m1))
                {
                    BoundingSphere boundingSphereCS1 = c1BoundingSphere[m1];
                    for (int m2 = 0; m2 < c2Model.Meshes.Count; m2++)
                    {
                        if (c2.GetMeshActive(m2))
                        {
                            boundingSphereC2 = c2BoundingSphere[m2];
                            if (boundingSphereCS1.Intersects(boundingSphereC2))
                            {
                                meshID1 += 1;
                            
                                c1.CollisionDetected = true;
                                c2.CollisionDetected = true;

                                c1.CollisionObject = c2;
                                c1.CollisionMeshIndex[meshID1] = m2;

                                c2.CollisionObject = c1;
                                c2.CollisionMeshIndex[meshID1] = m1;
                                c1.CollisionData.MeshCollide[m1] = true;
                                c2.CollisionData.MeshCollide[m2] = true;

                                if (forceGo)
                                {
                                    c1.CollisionDataBackup();
                                    c2.CollisionDataBackup();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

                c1.CollisionDataBackup();
                c2.CollisionDataBackup();

            if (meshID1 >= 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Sets result to the distance along the ray to the triangle, or null when it is missed,
        /// parallel, or behind the ray origin. Both faces count as hits.
        /// </summary>
        public void RayIntersectsTriangle(ref Ray ray,
                              ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out float? result)
        {
            // Compute vectors along two edges of the triangle.
            Vector3 edge1, edge2;

            Vector3.Subtract(ref vertex2, ref vertex1, out edge1);
            Vector3.Subtract(ref vertex3, ref vertex1, out edge2);

            // Compute the determinant. 
            Vector3 directionCrossEdge2;
            Vector3.Cross(ref ray.Direction, ref edge2, out directionCrossEdge2);

            float determinant;
            Vector3.Dot(ref edge1, ref directionCrossEdge2, out determinant);

            // If the ray is parallel to the triangle plane, there is no collision.
            // This also means that we are not culling, the ray may hit both the
            // back and the front of the triangle.
            if (determinant > -float.Epsilon && determinant < float.Epsilon)
            {
                result = null;
                return;
            }

            // The determinant is inverted once so the three later divisions become
            // multiplications.
            float inverseDeterminant = 1.0f / determinant;

            // Calculate the U parameter of the intersection point.
            Vector3 distanceVector;
            Vector3.Subtract(ref ray.Position, ref vertex1, out distanceVector);

            float triangleU;
            Vector3.Dot(ref distanceVector, ref directionCrossEdge2, out triangleU);
            triangleU *= inverseDeterminant;

            // Make sure it is inside the triangle.
            if (triangleU < 0 || triangleU > 1)
            {
                result = null;
                return;
            }

            // Calculate the V parameter of the intersection point.
            Vector3 distanceCrossEdge1;
            Vector3.Cross(ref distanceVector, ref edge1, out distanceCrossEdge1);

            float triangleV;
            Vector3.Dot(ref ray.Direction, ref distanceCrossEdge1, out triangleV);
            triangleV *= inverseDeterminant;

            // Make sure it is inside the triangle.
            if (triangleV < 0 || triangleU + triangleV > 1)
            {
                result = null;
                return;
            }

            // Compute the distance along the ray to the triangle.
            float rayDistance;
            Vector3.Dot(ref edge2, ref distanceCrossEdge1, out rayDistance);
            rayDistance *= inverseDeterminant;

            // Is the triangle behind the ray origin?
            if (rayDistance < 0)
            {
                result = null;
                return;
            }

            // The distance is measured in lengths of ray.Direction. It equals a real distance only
            // when the direction has unit length.
            result = rayDistance;
        }

        public bool RayIntersectsModel(Model model, Matrix modelTransform, Ray ray, out Vector3 vertex1, out Vector3 vertex2, out Vector3 vertex3)
        {
            // The out vertices stay zero when no triangle is hit.
            vertex1 = vertex2 = vertex3 = Vector3.Zero;
            // The ray is moved into model space so the untransformed buffer vertices can be tested
            // directly. TransformNormal drops translation, so the direction only rotates and
            // scales.
            Matrix invertedMatrix = Matrix.Invert(modelTransform);
            ray.Position = Vector3.Transform(ray.Position, invertedMatrix);
            ray.Direction = Vector3.TransformNormal(ray.Direction, invertedMatrix);

            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];
                VertexPositionNormal[] vertexData;
                // The vertex count is buffer size divided by the stride of part 0, so every part
                // of the mesh must share that stride.
                vertexData = new VertexPositionNormal[mesh.VertexBuffer.SizeInBytes / mesh.MeshParts[0].VertexStride];

                mesh.VertexBuffer.GetData(vertexData);

                if (mesh.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                {
                    var indexData = new short[mesh.IndexBuffer.SizeInBytes / sizeof(short)];
                    mesh.IndexBuffer.GetData(indexData);
                    // Indices are read three at a time as a triangle list, so the index count must
                    // be a multiple of three.
                    for (int index = 0; index < indexData.Length; index += 3)
                    {
                        float? collisionResult;
                        RayIntersectsTriangle(ref ray,
                                              ref vertexData[indexData[index]].Position,
                                              ref vertexData[indexData[index + 1]].Position,
                                              ref vertexData[indexData[index + 2]].Position,
                                              out collisionResult);
                        if (collisionResult != null)
                        {
                            // Hit vertices go back to world space through modelTransform. The
                            // triangle returned is the first hit in index order, not the nearest
                            // one.
                            Vector3.Transform(ref vertexData[indexData[index]].Position,
                                              ref modelTransform, out vertex1);
                            Vector3.Transform(ref vertexData[indexData[index + 1]].Position,
                                              ref modelTransform, out vertex2);
                            Vector3.Transform(ref vertexData[indexData[index + 2]].Position,
                                              ref modelTransform, out vertex3);
                            return true; // GRAB FIRST COLLISION COOR, EXIT, handle collision
                        }
                    }
                }
                else//IndexElementSize is 32Bit
                {
                    var indexData = new Int32[mesh.IndexBuffer.SizeInBytes / sizeof(Int32)];
                    mesh.IndexBuffer.GetData(indexData);
                    for (int index = 0; index < indexData.Length; index += 3)
                    {
                        float? collisionResult;
                        RayIntersectsTriangle(ref ray,
                                              ref vertexData[indexData[index]].Position,
                                              ref vertexData[indexData[index + 1]].Position,
                                              ref vertexData[indexData[index + 2]].Position,
                                              out collisionResult);
                        if (collisionResult != null)
                        {
                            Vector3.Transform(ref vertexData[indexData[index]].Position,
                                              ref modelTransform, out vertex1);
                            Vector3.Transform(ref vertexData[indexData[index + 1]].Position,
                                              ref modelTransform, out vertex2);
                            Vector3.Transform(ref vertexData[indexData[index + 2]].Position,
                                              ref modelTransform, out vertex3);
                            return true;
                        }
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Only per-mesh bounding spheres are tested, not triangles. The first mesh hit in index
        /// order is returned, which may not be the nearest.
        /// </summary>
        public float? RayIntersectsModel(Ray ray, BaseModel model)
        {
            float? intersectionDistance;
            for (int i = 0; i < model.GetModel().Meshes.Count; i++)
            {
                intersectionDistance = ray.Intersects(model.GetBoundingSphere(i));
                if (intersectionDistance != null)
                {
                    return intersectionDistance;
                }
            }
            return null;
        }

        /// <summary>
        /// Tests bs against each active mesh sphere. An inactive model or mesh never counts as
        /// intersecting.
        /// </summary>
        public bool Intersect_BS_BS(BaseModel model, BoundingSphere bs)
        {
            if (!model.active) { return false; }

            for (int i = 0; i < model.GetModel().Meshes.Count; i++)
            {
                if (model.GetMeshActive(i))
                {
                    if (   model.GetBoundingSphere(i).Intersects(bs)   )
                    {
                        return true;
                    }
                }
            }
            return false;
        }


    }
}
