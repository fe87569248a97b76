/*
 * Builds a cube mesh centred on the origin. Each face is four vertices sharing that face's normal
 * plus two triangles, and the collected data goes to InitializePrimitive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObneLinGraphics
{
    public class CubePrimitive : GeometricPrimitive
    {
        public CubePrimitive(GraphicsDevice graphicsDevice)
            : this(graphicsDevice, 1)
        {
        }

        /// <summary>
        /// size is the edge length; every corner coordinate is plus or minus size / 2.
        /// </summary>
        public CubePrimitive(GraphicsDevice graphicsDevice, float size)
        {
            Vector3[] normals =
            {
                new Vector3(0, 0, 1),//front face
                new Vector3(0, 0, -1),//back face
                new Vector3(1, 0, 0),//right
                new Vector3(-1, 0, 0),//left
                new Vector3(0, 1, 0),//top
                new Vector3(0, -1, 0),//bottom
            };
            
            Vector3 side1, side2;
            
            foreach (Vector3 normal in normals)
            {
                // Rotating the normal's components gives a perpendicular axis: normal (0,0,1)
                // gives side1 (0,1,0), and the cross product gives side2 (-1,0,0).
                side1 = new Vector3(normal.Y, normal.Z, normal.X);
                side2 = Vector3.Cross(normal, side1);

                // Indices are added before this face's vertices, so CurrentVertex is the face's
                // first vertex; the triangles are 0-1-2 and 0-2-3.
                AddIndex(CurrentVertex);
                AddIndex(CurrentVertex + 1);
                AddIndex(CurrentVertex + 2);
                AddIndex(CurrentVertex);
                AddIndex(CurrentVertex + 2);
                AddIndex(CurrentVertex + 3);

                // For the front face with size 2, (0,0,1) - (0,1,0) - (-1,0,0) gives the corner
                // (1,-1,1).
                AddVertex((normal - side1 - side2) * size / 2f, normal);
                AddVertex((normal - side1 + side2) * size / 2f, normal);
                AddVertex((normal + side1 + side2) * size / 2f, normal);
                AddVertex((normal + side1 - side2) * size / 2f, normal);
            }

            // Runs once all six faces, 24 vertices and 36 indices, have been added.
            InitializePrimitive(graphicsDevice);
        }
    }
}
