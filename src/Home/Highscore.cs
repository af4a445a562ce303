/*
 * Shows the saved highscore, read as raw text from a file in the working directory. Both
 * MadeActive and GetHighscore read the file again, so the value always reflects the file's current
 * content. When the file is missing, the sentinel "no_highscore" is stored and Draw shows a
 * fallback message instead. The return button works as in Credits: a click plays the sound and
 * sets a flag that only SetReturnToMenu clears.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System.IO;

namespace Home
{
    class Highscore : GameState
    {
        /// <summary>
        /// Relative path, resolved against the process's current working directory.
        /// </summary>
        private readonly string fileName = "highscore.txt";

        private Texture2D menuBackground;

        private Texture2D returnToMenuButtonTexture;
        private Texture2D returnToMenuButtonHovered;
        private Button returnToMenuButton;

        private SpriteFont scoreFont;
        private Texture2D texture;

        private SoundEffect buttonClick;

        private int WINDOW_WIDTH;
        private int WINDOW_HEIGHT;

        private bool returnToMenuBool;

        private const float VOLUME = 0.25f;
        /// <summary>
        /// Alpha multiplier for the panel, so it is 30% opaque.
        /// </summary>
        private const float TRANSPARENT = 0.3f;

        /// <summary>
        /// Sentinel meaning no file was found; Draw compares against it to pick which line to show.
        /// </summary>
        private string highscore = "no_highscore";

        public Highscore(Texture2D menuBackground, SpriteFont scoreFont, int windowWidth, int windowHeight, 
            Texture2D returnToMenuButtonTexture, Texture2D returnToMenuButtonHovered, SoundEffect buttonClick)
        {
            this.menuBackground = menuBackground;
            this.scoreFont = scoreFont;
            this.WINDOW_WIDTH = windowWidth;
            this.WINDOW_HEIGHT = windowHeight;
            this.returnToMenuButtonTexture = returnToMenuButtonTexture;
            this.returnToMenuButtonHovered = returnToMenuButtonHovered;
            this.buttonClick = buttonClick;
        }

        public override void LoadContent(ContentManager content, SpriteBatch spriteBatch)
        {
            // Centred the same way as in Credits (225 + 75 = 300 on a 600-wide window), but 20 px
            // higher.
            this.returnToMenuButton = new Button(225, 550, 150, 60, returnToMenuButtonTexture, returnToMenuButtonHovered);
            returnToMenuButton.onClick += this.ReturnToMenu;
        }

        public override void Update(GameTime gameTime)
        {
            returnToMenuButton.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(menuBackground, new Rectangle(0, 0, this.WINDOW_WIDTH, this.WINDOW_HEIGHT), Color.White);

            // Builds the panel's texture on the first frame only, the same as Credits.
            if (texture == null)
            {
                texture = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                texture.SetData(new[] { Color.White });
            }
            // Panel spans x 100 to 500 and y 200 to 650, so it is centred when the window is 600
            // wide.
            spriteBatch.Draw(texture, new Rectangle(100, 200, 400, 450), Color.White * TRANSPARENT);

            // Centres the text horizontally: a string 240 px wide on a 600-wide window starts at
            // 300 - 120 = 180.
            spriteBatch.DrawString(scoreFont, "Highscore to beat:", new Vector2(WINDOW_WIDTH/2 - scoreFont.MeasureString("Highscore to beat:").X / 2, 220), Color.Black);

            if(highscore != "no_highscore")
            {
                // The file's whole text is drawn unchanged, centred on its measured width.
                spriteBatch.DrawString(scoreFont, highscore, new Vector2(WINDOW_WIDTH / 2 - scoreFont.MeasureString(highscore).X / 2, 350), Color.Black);
            }
            else
            {
                spriteBatch.DrawString(scoreFont, "No highscore saved", new Vector2(WINDOW_WIDTH / 2 - scoreFont.MeasureString("No highscore saved").X / 2, 350), Color.Black);
            }
            
            returnToMenuButton.Draw(gameTime, spriteBatch);
        }

        public override void MadeActive(string previousGameState)
        {
            // Reads the file again on every entry, so a score written since the last visit is
            // shown.
            ReadHighscore();
        }

        /// <summary>
        /// A missing file resets the value to the sentinel; File.ReadAllText errors other than a
        /// missing file are not caught.
        /// </summary>
        private void ReadHighscore()
        {
            if (File.Exists(fileName)) 
            {
                this.highscore = File.ReadAllText(fileName);
            }
            else
            {
                this.highscore = "no_highscore";
            }
        }

        private void ReturnToMenu(object sender, EventArgs e)
        {
            buttonClick.Play(VOLUME, 0, 0);
            this.returnToMenuBool = true;
        }

        public bool GetReturnToMenu()
        {
            return this.returnToMenuBool;
        }

        public void SetReturnToMenu(bool returnToMenuBool)
        {
            this.returnToMenuBool = returnToMenuBool;
        }

        /// <summary>
        /// Reads the disk on every call, not only when the screen is entered.
        /// </summary>
        public string GetHighscore()
        {
            ReadHighscore();
            return this.highscore;
        }
    }
}
