/*
 * Defines a vertex holding a position and a normal, each a Vector3, and exposes one static
 * declaration through IVertexType so XNA can read the buffer layout from the vertex type itself.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework.Graphics;
using TInput = System.String;
using TOutput = System.String;
using CalypsoHelper;
using ObneLin;
using ObneLinGraphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ObneLin.GameStateManagement;
#endregion

namespace ObneLinGraphics
{
    /// <summary>
    /// Custom vertex format structure that packs a vector3 position and
    /// a vector3 normal into 24 bytes.
    /// </summary>
    public struct VertexPositionNormal : IVertexType
    {
        #region Fields

        /// <summary>
        /// Field order must match the declaration below, with Position at byte offset 0.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// Normal starts at offset 12 because a Vector3 is three 4-byte floats, which makes the
        /// whole vertex 24 bytes.
        /// </summary>
        public Vector3 Normal;

        //// Static readonly version of the declaration.
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0)
        );

        #endregion

        #region Constructor

        public VertexPositionNormal(Vector3 position, Vector3 normal )
        {
            Position = position;
            Normal = normal;
        }

        #endregion

        /// <summary>
        /// The explicit implementation returns the single shared static declaration, so no new
        /// declaration is built on each access.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }

}
