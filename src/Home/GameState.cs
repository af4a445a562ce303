using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Home
{
    /// <summary>
    /// One screen of the game. The host calls LoadContent once, then Update and Draw only while
    /// this state is current.
    /// </summary>
    abstract class GameState
    {
        
        
        /// <summary>
        /// Called once after construction, before the first Update or Draw.
        /// </summary>
        public abstract void LoadContent(ContentManager content, SpriteBatch spriteBatch);

        /// <summary>
        ///     Updates values every time state is in focus
        /// </summary>
        /// <param name="gameTime">game time</param>
        public abstract void Update(GameTime gameTime);

        /// <summary>
        ///     Draws textures every time state is in focus
        /// </summary>
        /// <param name="gameTime">game time</param>
        /// <param name="spriteBatch">spriteBatch</param>
        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch);

        /// <summary>
        ///     Updates values whenever the state comes into focus
        /// </summary>
        /// <param name="previousGameState">previous game state</param>
        public abstract void MadeActive(string previousGameState);

    }
}
