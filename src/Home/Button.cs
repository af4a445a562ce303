/*
 * Draws a clickable image in the rectangle inherited from Entity and swaps to a hover texture
 * while the cursor is inside it. Each Update samples the mouse and raises onClick on a left-button
 * release over the button, so Update must run every frame and Draw shows the state the last Update
 * found.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Home
{
    class Button : Entity
    {

        private Texture2D textureHovered;
        private MouseState previousMouse;
        private MouseState currentMouse;
        private bool isHovering;

        public event EventHandler onClick;

        public Button(int x, int y, int w, int h, Texture2D texture, Texture2D textureHovered) : base(x, y, w, h, texture)
        {
            this.textureHovered = textureHovered;
        }
        public override void Update(GameTime gameTime)
        {
            // With the prior sample kept, a click is the frame where the button goes from pressed
            // to released, so one press fires once, however long it is held.
            previousMouse = currentMouse;
            currentMouse = Mouse.GetState();

            // A 1x1 rectangle at the cursor meets the button when x <= X < x + w: for x 150 and
            // width 300, X 449 hits and X 450 misses.
            Rectangle mouseRectangle = new Rectangle(currentMouse.X, currentMouse.Y, 1, 1);
            Rectangle buttonRectangle = new Rectangle(x, y, w, h);

            isHovering = false;

            if(mouseRectangle.Intersects(buttonRectangle))
            {
                isHovering = true;
                if(currentMouse.LeftButton == ButtonState.Released && previousMouse.LeftButton == ButtonState.Pressed)
                {
                    onClick?.Invoke(this, new EventArgs());
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if(isHovering)
            {
                spriteBatch.Draw(textureHovered, new Rectangle(x, y, w, h), Color.White);
            }
            else
            {
                spriteBatch.Draw(texture, new Rectangle(x, y, w, h), Color.White);
            }


            base.Draw(gameTime, spriteBatch);
        }

        public void SetOnClick(EventHandler onClick)
        {
            // Assigning inside the class replaces every handler added with +=.
            this.onClick = onClick;
        }

        public void SetTexture(Texture2D newTexture)
        {
            this.texture = newTexture;
        }

        public void SetHover(Texture2D newTexture)
        {
            this.textureHovered = newTexture;
        }
    }
}
