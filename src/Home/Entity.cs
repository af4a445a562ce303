/*
 * Base type for a sprite with an integer position, a size, a texture and a disabled flag, plus get
 * and set accessors. Update and Draw do nothing here, so subclasses can call base without side
 * effects. GetSpike returns null unless overridden, which lets a caller ask any entity for a spike
 * without casting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Home
{
    class Entity
    {
        /// <summary>
        /// Top-left corner in screen pixels; w and h are the width and height of the drawn
        /// rectangle.
        /// </summary>
        protected int x;
        protected int y;
        protected int w;
        protected int h;

        protected Texture2D texture;

        /// <summary>
        /// Only stored and exposed through GetDisabled and SetDisabled; nothing in this class reads
        /// it.
        /// </summary>
        protected bool disabled = false;

        /// <summary>
        ///     Constructor for the Entity class
        /// </summary>
        /// <param name="x">x position</param>
        /// <param name="y">y position</param>
        /// <param name="w">width</param>
        /// <param name="h">height</param>
        /// <param name="texture">texture of the entity</param>
        public Entity(int x, int y, int w, int h, Texture2D texture)
        {
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.texture = texture;
        }

        /// <summary>
        /// Empty on purpose: Platform, Spike and Player call base.Update after their own work.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {

        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {

        }

        public int GetX()
        {
            return x;
        }
        public int GetY()
        {
            return y;
        }
        public int GetWidth()
        {
            return w;
        }
        public int GetHeight()
        {
            return h;
        }

        public bool GetDisabled()
        {
            return disabled;
        }

        public void SetX(int x)
        {
            this.x = x;
        }

        public void SetY(int y)
        {
            this.y = y;
        }

        public void SetWidth(int w)
        {
            this.w = w;
        }

        public void SetHeight(int h)
        {
            this.h = h;
        }

        public void SetDisabled(bool disabled)
        {
            this.disabled = disabled;
        }

        /// <summary>
        /// Platform overrides this to return its spike, which may itself be null.
        /// </summary>
        public virtual Spike GetSpike()
        {
            return null;
        }
    }
}
