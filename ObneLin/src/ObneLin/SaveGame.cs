#region Using Statements
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace ObneLin
{
    /// <summary>
    /// A SaveGame item is only ever usually created from a class that derives from this item.
    /// Someone must deserialize it into the object that contains this item as a member.
    /// If you only want to save a few pieces of data, derive  from this class.  The more complex your game,
    /// even just the level, the more you will need to derive on your own to save everything.
    /// </summary>
    
    [XmlTypeAttribute(TypeName = "ObneLin.SaveGame")]
    public class SaveGame
    {
        // nothing by default
    }
}
