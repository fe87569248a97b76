/*
 * Builds four corner vertices around an origin from half-size vectors along up and a side
 * direction, and draws them as two triangles through a BasicEffect that samples one texture.
 * FillVertices can be called again between draws to show another part of the texture. Position
 * moves the quad through the effect's world matrix, so the vertices are not rebuilt when it
 * changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObneLinGraphics
{
    /// <summary>
    /// A textured rectangle in 3D, centred on origin + Position, facing along normal.
    /// </summary>
    public class Quad
    {
        /// <summary>
        /// Two triangles share the diagonal from vertex 1 to vertex 2: 0-1-2 and 2-1-3.
        /// </summary>
        static readonly short[] indices = { 0, 1, 2, 2, 1, 3 };
        VertexPositionTexture[] vertices = new VertexPositionTexture[4];
        Vector3 origin, up, left;
        BasicEffect effect;

        public Vector3 Position { get; set; }

        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height, Texture2D texture)
        {
            this.origin = origin;
            this.up = up * height / 2;
            // Uses the unscaled up parameter, not the halved field; with half the width, corners
            // at origin plus or minus this vector span the full width.
            left = Vector3.Cross(normal, up) * width / 2;
            effect = new BasicEffect(texture.GraphicsDevice);
            effect.TextureEnabled = true;
            effect.Texture = texture;
            FillVertices(0, 0, 1, 1);
        }

        /// <summary>
        /// Sets the texture rectangle the quad shows, in texture coordinates.
        /// </summary>
        public void FillVertices(float top, float left, float right, float bottom)
        {
            vertices[0] = new VertexPositionTexture(origin + this.left + up, new Vector2(left, top));
            vertices[1] = new VertexPositionTexture(origin - this.left + up, new Vector2(right, top));
            vertices[2] = new VertexPositionTexture(origin + this.left - up, new Vector2(left, bottom));
            vertices[3] = new VertexPositionTexture(origin - this.left - up, new Vector2(right, bottom));
        }

        public void Draw(Color color)
        {
            effect.World = Matrix.CreateTranslation(Position);
            effect.DiffuseColor = color.ToVector3();
            // The colour's byte alpha, 0 to 255, becomes the effect's 0 to 1 opacity.
            effect.Alpha = color.A / 255f;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                effect.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, indices, 0, 2);
            }
        }
    }
}
