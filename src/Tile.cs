using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    /// <summary>
    /// Controls the collision detection and response behavior of a tile.
    /// </summary>
    enum TileCollision
    {
        /// <summary>
        /// A passable tile is one which does not hinder player motion at all.
        /// </summary>
        Passable = 0,

        /// <summary>
        /// An impassable tile is one which does not allow the player to move through
        /// it at all. It is completely solid.
        /// </summary>
        Impassable = 1,

        /// <summary>
        /// A platform tile is one which behaves like a passable tile except when the
        /// player is above it. A player can jump up through a platform as well as move
        /// past it to the left and right, but can not fall down through the top of it.
        /// </summary>
        Platform = 2,

        /// <summary>
        /// A slope tile rising to the left: solid ground that the player walks up and down.
        /// </summary>
        SlopeLeft = 3,

        /// <summary>
        /// A slope tile rising to the right.
        /// </summary>
        SlopeRight = 4,
    }

    /// <summary>
    /// Stores the appearance and collision behavior of a tile.
    /// </summary>
    struct Tile
    {
        public Texture2D Texture;
        public TileCollision Collision;

        /// <summary>
        /// Tiles are not square, so grid-to-pixel conversions must use Width and Height separately.
        /// </summary>
        public const int Width = 64;
        public const int Height = 47;
        /// <summary>
        /// Vector2 cannot be const, hence static readonly.
        /// </summary>
        public static readonly Vector2 Size = new Vector2(Width, Height);

        /// <summary>
        /// Tile is a struct, so changing a copied Tile leaves the stored one unchanged.
        /// </summary>
        public Tile(Texture2D texture, TileCollision collision)
        {
            Texture = texture;
            Collision = collision;
        }
    }
}
