/*
 * A platform that slides down the screen at a fixed speed and may carry a spike on its top edge.
 * The spike moves at the same rate, so it stays in place on the platform.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Home
{
    class Platform : Entity
    {
        private Spike spike;
        /// <summary>
        /// Pixels per millisecond. A 16 ms frame moves 2 px, but because the result is cast to int,
        /// a frame under 8 ms moves less than 1 px and leaves y unchanged.
        /// </summary>
        private const double VELOCITY = 0.125;

        public Platform(int x, int y, int w, int h, Texture2D texture, Texture2D spikeTexture, bool spikeEnabled) : base(x, y, w, h, texture)
        {
            if(spikeTexture != null)
            {
                Random random = new Random();
                // Next(0, 101) returns 0 to 100, so 21 of 101 values pass (about 20.8%); the roll
                // happens even when spikeEnabled is false.
                if (random.Next(0, 101) <= 20 && spikeEnabled)
                {
                    // Centres the spike horizontally and puts it one spike height above the
                    // platform's y, so it rests on the top edge.
                    this.spike = new Spike(x + w / 2 - spikeTexture.Width / 2, y - spikeTexture.Height, spikeTexture.Width, spikeTexture.Height, spikeTexture);
                }
                else
                {
                    // If spikeTexture is null this branch is not reached, and spike keeps its
                    // default null.
                    this.spike = null;
                }
            }   
        }

        public override void Update(GameTime gameTime)
        {
            // Same speed and truncation as Spike.Update, so the platform and its spike move by the
            // same whole number of pixels each frame.
            y = (int)(y + VELOCITY * gameTime.ElapsedGameTime.Milliseconds);

            if(spike != null)
            {
                spike.Update(gameTime);
            }
            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The spike is drawn before the platform, so the platform covers any pixels where they
            // overlap.
            if (spike != null)
            {
                spike.Draw(gameTime, spriteBatch);
            }

            spriteBatch.Draw(texture, new Rectangle(x, y, w, h), Color.White);
            base.Draw(gameTime, spriteBatch);
        }

        public override Spike GetSpike()
        {
            return this.spike;
        }
    }
}
