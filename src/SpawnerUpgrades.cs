/*
 * Times the appearance of a bonus pickup at a fixed position. Update counts down from 10 seconds
 * and raises ReadyToSpawn for a single call once the timer runs out, after which hasSpawned blocks
 * further signals. OnCollected rearms the cycle with a 40-second wait. ReadyToSpawn must be read
 * after an Update and before the next one, because every Update clears it first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FendaLin
{
    /// <summary>
    /// Spawners spawn things.
    /// </summary>
    class SpawnerUpgrades
    {
        Texture2D texture;
        Texture2D solidTexture;

        public readonly Color Color;

        // This is the position of the spawner.
        Vector2 basePosition;

        int spawnType = 0;
        float spawnTime = 10.0f;
        bool readyToSpawn = false;
        bool hasSpawned = false;

        Level level;

        public int SpawnType
        {
            get { return spawnType; }
        }

        public bool ReadyToSpawn
        {
            get { return readyToSpawn; }
        }

        public Level Level
        {
            get { return level; }
        }

        public Vector2 Position
        {
            get { return basePosition; }
        }

        public Circle BoundingCircle
        {
            // The collision radius is a third of the tile width.
            get { return new Circle(Position, Tile.Width / 3.0f); }
        }

        public SpawnerUpgrades(Level level, Vector2 position, int type)
        {
            this.level = level;    
            basePosition = position;
            spawnType = type;
            Color = new Color(128f,128f,128f,.3f);

            LoadContent();
        }

        /// <summary>
        /// Loads the spawner image.
        /// </summary>
        public void LoadContent()
        {
            texture = Level.Content.Load<Texture2D>("Sprites/time_bonus");
            solidTexture = Level.Content.Load<Texture2D>("Overlays/solid");
        }

        /// <summary>
        /// Counts down the wait time and signals when it is time to spawn.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Cleared on every call so the spawn signal lasts only one update.
            readyToSpawn = false;

            //update wait time
            if (spawnTime > 0.0f)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // The timer can go below zero by up to one frame's elapsed time; the check below
                // uses <= so that overshoot still triggers.
                spawnTime -= elapsed;
            }
            // Without hasSpawned the signal would repeat on every update while the timer stays at
            // or below zero, until OnCollected resets it.
            if(spawnTime <= 0.0f && !hasSpawned)
            {
                readyToSpawn = true;
                hasSpawned = true;
            }
        }

        /// <summary>
        /// Called when the spawned upgrade is collected.
        /// </summary>
        public void OnCollected()
        {
            // Rearms the next spawn for 40 seconds later; calling this before the first spawn
            // replaces the initial 10-second wait.
            spawnTime = 40.0f;
            hasSpawned = false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, Color);
        }
    }
}
