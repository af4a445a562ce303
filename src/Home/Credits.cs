/*
 * Shows a static credits screen: a full-window background, a translucent white panel, fixed lines
 * of attribution text and one return button. LoadContent must run before Update or Draw, because
 * it creates the button that both of them use. A click on the button plays the click sound and
 * sets a flag. The flag stays set until the owner reads it with GetReturnToMenu and clears it with
 * SetReturnToMenu, so this screen never switches state on its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Home
{
    class Credits : GameState
    {

        /// <summary>
        /// Stretched over the whole window in Draw, using the width and height given to the
        /// constructor.
        /// </summary>
        private Texture2D menuBackground;

        /// <summary>
        /// Normal and hovered looks, passed straight to the Button built in LoadContent.
        /// </summary>
        private Texture2D returnToMenuButtonTexture;
        private Texture2D returnToMenuButtonHovered;
        /// <summary>
        /// Null until LoadContent runs, so an earlier Update or Draw would throw a
        /// NullReferenceException.
        /// </summary>
        private Button returnToMenuButton;

        private SpriteFont textFont;
        /// <summary>
        /// Stays null until the first Draw, then is kept for every later frame.
        /// </summary>
        private Texture2D texture;

        private int WINDOW_WIDTH;
        private int WINDOW_HEIGHT;

        /// <summary>
        /// Set by ReturnToMenu and cleared only through SetReturnToMenu.
        /// </summary>
        private bool returnToMenuBool;

        /// <summary>
        /// Volume on the SoundEffect 0 to 1 scale; Play is also given pitch 0 (unchanged) and pan 0
        /// (centred).
        /// </summary>
        private const float VOLUME = 0.25f;

        private SoundEffect buttonClick;

        /// <summary>
        /// Only stores the references given; the button is not built until LoadContent.
        /// </summary>
        public Credits(Texture2D menuBackground, SpriteFont textFont, int windowWidth, int windowHeight, Texture2D returnToMenuButtonTexture, Texture2D returnToMenuButtonHovered, SoundEffect buttonClick)
        {
            this.menuBackground = menuBackground;
            this.textFont = textFont;
            this.WINDOW_WIDTH = windowWidth;
            this.WINDOW_HEIGHT = windowHeight;
            this.returnToMenuButtonTexture = returnToMenuButtonTexture;
            this.returnToMenuButtonHovered = returnToMenuButtonHovered;
            this.buttonClick = buttonClick;
        }

        public override void LoadContent(ContentManager content, SpriteBatch spriteBatch)
        {
            // Fixed pixel position that does not depend on the window size: 225 + 150 / 2 = 300,
            // which is the horizontal centre only when the window is 600 wide.
            this.returnToMenuButton = new Button(225, 570, 150, 60, returnToMenuButtonTexture, returnToMenuButtonHovered);
            // ReturnToMenu runs when this button raises its onClick event.
            returnToMenuButton.onClick += this.ReturnToMenu;
        }

        public override void Update(GameTime gameTime)
        {
            // The button handles its own input; a click shows up here only through
            // returnToMenuBool.
            returnToMenuButton.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Drawn first, because the SpriteBatch is begun with default settings and draws in
            // call order, so everything after this lands on top.
            spriteBatch.Draw(menuBackground, new Rectangle(0, 0, this.WINDOW_WIDTH, this.WINDOW_HEIGHT), Color.White);

            // The 1x1 white texture that tints the panel is built on the first frame only.
            if (texture == null)
            {
                texture = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                texture.SetData(new[] { Color.White });
            }
            
            // Panel spans x 40 to 560 and y 50 to 650; white times 0.8 gives 80% opacity, and the
            // text at x 45 sits 5 px inside its left edge.
            spriteBatch.Draw(texture, new Rectangle(40, 50, 520, 600), Color.White * 0.8f);

            // The button covers y 570 to 630, inside the panel and below the last panel text line
            // at y 540.
            returnToMenuButton.Draw(gameTime, spriteBatch);

            spriteBatch.DrawString(textFont, "Music from freesound.org by:", new Vector2(45, 60), Color.Black);
            spriteBatch.DrawString(textFont, "MelodyMaker 'Passion'", new Vector2(45, 85), Color.Black);
            spriteBatch.DrawString(textFont, "/people/MelodyMaker/sounds/571550/", new Vector2(45, 105), Color.Black);
            spriteBatch.DrawString(textFont, "LoopCrafter 'Vintage-Electro-Pop-Loop'", new Vector2(45, 130), Color.Black);
            spriteBatch.DrawString(textFont, "/people/LoopCrafter/sounds/384468/", new Vector2(45, 150), Color.Black);

            spriteBatch.DrawString(textFont, "Sounds from freesound.org by:", new Vector2(45, 190), Color.Black);
            spriteBatch.DrawString(textFont, "PopSounder 'Balloon Pop' Changed .flac into .wav", new Vector2(45, 215), Color.Black);
            spriteBatch.DrawString(textFont, "/people/PopSounder/sounds/222373/", new Vector2(45, 235), Color.Black);
            spriteBatch.DrawString(textFont, "NoiseMaker_07 'Mouth Pops'", new Vector2(45, 260), Color.Black);
            spriteBatch.DrawString(textFont, "/people/NoiseMaker_07/sounds/260614/", new Vector2(45, 280), Color.Black);

            spriteBatch.DrawString(textFont, "Graphics by:", new Vector2(45, 320), Color.Black);
            spriteBatch.DrawString(textFont, "pixelsmith, ArtStudio 'Slime Platformer'", new Vector2(45, 345), Color.Black);
            spriteBatch.DrawString(textFont, "pixelsmith.example/slime-platformer-asset-pack", new Vector2(45, 365), Color.Black);
            spriteBatch.DrawString(textFont, "tilecrafter 'Pixel Platformer Game Tileset Pack'", new Vector2(45, 390), Color.Black);
            spriteBatch.DrawString(textFont, "tilecrafter.example/pixel-platformer", new Vector2(45, 410), Color.Black);

            spriteBatch.DrawString(textFont, "Fonts by:", new Vector2(45, 450), Color.Black);
            spriteBatch.DrawString(textFont, "Letterform Works 'Coal Hand Luke TRIAL'", new Vector2(45, 475), Color.Black);
            spriteBatch.DrawString(textFont, "www.1001freefonts.com/coal-hand-luke.font", new Vector2(45, 495), Color.Black);
            spriteBatch.DrawString(textFont, "Sam Sample 'Eraser Dust'", new Vector2(45, 520), Color.Black);
            spriteBatch.DrawString(textFont, "www.1001freefonts.com/eraser-dust.font", new Vector2(45, 540), Color.Black);

            // Drawn in white at y 725 to 765, below the panel's bottom edge at 650, straight onto
            // the background.
            spriteBatch.DrawString(textFont, "Example University of Applied Sciences, MultiMediaTechnology,", new Vector2(20, 725), Color.White);
            spriteBatch.DrawString(textFont, "MultiMediaProjekt 1", new Vector2(20, 745), Color.White);
            spriteBatch.DrawString(textFont, "Author: Alex Sample", new Vector2(20, 765), Color.White);
        }

        /// <summary>
        /// Nothing to refresh on entry, because everything drawn here is fixed.
        /// </summary>
        public override void MadeActive(string previousGameState)
        {

        }

        /// <summary>
        /// Matches the EventHandler signature; sender and e are not used.
        /// </summary>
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
    }
}
