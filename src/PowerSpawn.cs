/*
 * Raises a spawn signal on a random timer: Update counts timeToSpawn down and, once it drops below
 * zero, picks a new whole-second delay from 10 to 19 and sets SpawnReady, which stays set until
 * DidSpawn is called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FendaLin
{
    class PowerSpawn
    {
        Vector2 position;
        private float timeToSpawn;
        private bool spawnReady;

        private Level level;

        public bool SpawnReady
        {
            get { return spawnReady; }
        }
        public Level Level
        {
            get { return level; }
        }
        public Vector2 Position
        {
            get { return position; }
        }

        private Random rand = new Random(560);
        public PowerSpawn(Level level, Vector2 position, int rndprime)
        {
            this.level = level;
            this.position = position;
            // Discards 4 × rndprime draws so spawners with different rndprime values read
            // different parts of the same seeded sequence.
            for (int i = 0; i < 4 * rndprime; i++) rand.Next();
        }

        public void DidSpawn()
        {
            spawnReady = false;
        }

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            timeToSpawn -= elapsed;
            // timeToSpawn starts at 0, so the first Update already raises the signal.
            if (timeToSpawn < 0)
            {
                timeToSpawn = rand.Next(10, 20);
                spawnReady = true;
            }
        }
    }
}
