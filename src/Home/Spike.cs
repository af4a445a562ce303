/*
 * A spike sprite that moves down at the same 0.125 px/ms as Platform, with the same int
 * truncation. Created on a platform's top edge, it stays in contact with it every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Home
{
    class Spike : Entity
    {
        private const double VELOCITY = 0.125;

        public Spike(int x, int y, int w, int h, Texture2D texture) : base(x, y, w, h, texture)
        {

        }

        public override void Update(GameTime gameTime)
        {
            y = (int)(y + VELOCITY * gameTime.ElapsedGameTime.Milliseconds);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Rectangle(x, y, w, h), Color.White);
            base.Draw(gameTime, spriteBatch);
        }
    }
}
