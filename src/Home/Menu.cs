/*
 * Main-menu game state. LoadContent starts looping music and builds four buttons. Their handlers
 * play a click sound and either set one of three switch flags or quit through home. The flags are
 * only read and cleared through the Get/Set pairs, so the code that changes states must poll them
 * after Update and reset the one it acted on. LoadContent has to run before Update or Draw,
 * because the buttons exist only after it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Home
{
    class Menu : GameState
    {

        private Song calmMusic;
        private SpriteFont titleFont;
        private Button switchToPlayButton;
        private Button switchToHighscoreButton;
        private Button switchToCreditsButton;
        private Button exitButton;
        private Texture2D menuBackground;
        private Texture2D rectTexture;
        private int WINDOW_WIDTH, WINDOW_HEIGHT;
        private bool switchToPlayBool;
        private bool switchToHighscoreBool;
        private bool switchToCreditsBool;
        private Home home;

        /// <summary>
        /// Volume for every click sound. The music uses its own 0.1 level, set in LoadContent.
        /// </summary>
        private const float VOLUME = 0.25f;
        /// <summary>
        /// Tint factor for the panel: Color.White * 0.3 scales all four channels, alpha included,
        /// to 30 percent.
        /// </summary>
        private const float TRANSPARENT = 0.3f;


        private SoundEffect buttonClick;


        public Menu(Texture2D menuBackground, int windowWidth, int windowHeight, SoundEffect buttonClick, Home home)
        {
            this.menuBackground = menuBackground;
            this.WINDOW_WIDTH = windowWidth;
            this.WINDOW_HEIGHT = windowHeight;
            this.buttonClick = buttonClick;
            this.home = home;
        }

        public override void LoadContent(ContentManager Content, SpriteBatch spriteBatch)
        {
            calmMusic = Content.Load<Song>("Music/calmBeforeTheJump");
            MediaPlayer.Play(calmMusic);
            MediaPlayer.Volume = 0.1f;
            MediaPlayer.IsRepeating = true;

            titleFont = Content.Load<SpriteFont>("Font/Title");


            Texture2D highscoreButtonTexture = Content.Load<Texture2D>("ButtonTexture/highscore_button");
            Texture2D switchToPlayButtonTexture = Content.Load<Texture2D>("ButtonTexture/start_button");
            Texture2D switchToCreditsButtonTexture = Content.Load<Texture2D>("ButtonTexture/credits_button");
            Texture2D exitButtonTexture = Content.Load<Texture2D>("ButtonTexture/exit_button");

            Texture2D highscoreButtonTextureHover = Content.Load<Texture2D>("ButtonTexture/highscore_button_hover");
            Texture2D switchToPlayButtonTextureHover = Content.Load<Texture2D>("ButtonTexture/start_button_hover");
            Texture2D switchToCreditsButtonTextureHover = Content.Load<Texture2D>("ButtonTexture/credits_button_hover");
            Texture2D exitButtonTextureHover = Content.Load<Texture2D>("ButtonTexture/exit_button_hover");


            // All buttons share x 150 and a 300x100 size and stack 100 pixels apart, from y 225 to
            // 625. They fill x 150..450, inside the panel drawn from (100, 200) at 400x450.
            switchToPlayButton = new Button(150, 225, 300, 100, switchToPlayButtonTexture, switchToPlayButtonTextureHover);
            switchToPlayButton.onClick += SwitchToPlay;


            switchToHighscoreButton = new Button(150, 325, 300, 100, highscoreButtonTexture, highscoreButtonTextureHover);
            switchToHighscoreButton.onClick += SwitchToHighscore;


            switchToCreditsButton = new Button(150, 425, 300, 100, switchToCreditsButtonTexture, switchToCreditsButtonTextureHover);
            switchToCreditsButton.onClick += SwitchToCredits;


            exitButton = new Button(150, 525, 300, 100, exitButtonTexture, exitButtonTextureHover);
            exitButton.onClick += Exit;
        }

        public override void Update(GameTime gameTime)
        {
            // Click handlers run inside these calls, so a flag set by a click can be read as soon
            // as Update returns.
            switchToPlayButton.Update(gameTime);
            switchToHighscoreButton.Update(gameTime);
            switchToCreditsButton.Update(gameTime);
            exitButton.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The background is stretched to the window size given to the constructor.
            spriteBatch.Draw(menuBackground, new Rectangle(0, 0, WINDOW_WIDTH, WINDOW_HEIGHT), Color.White);

            spriteBatch.DrawString(titleFont, "HOME", new Vector2(150, 50), Color.Yellow);

            // A 1x1 white texture, tinted by Color.White * 0.3, is scaled into a translucent
            // panel. It is created on the first Draw call and kept.
            if (rectTexture == null)
            {
                rectTexture = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                rectTexture.SetData(new[] { Color.White });
            }
            spriteBatch.Draw(rectTexture, new Rectangle(100, 200, 400, 450), Color.White * TRANSPARENT);

            switchToPlayButton.Draw(gameTime, spriteBatch);
            switchToHighscoreButton.Draw(gameTime, spriteBatch);
            switchToCreditsButton.Draw(gameTime, spriteBatch);
            exitButton.Draw(gameTime, spriteBatch);
        }

        public override void MadeActive(String previousGameState)
        {
            // The music is stopped on the way into play, by SwitchToPlay here and by ReturnToMenu
            // in Play. So it restarts only when coming back from "play", and other states leave
            // the looping song running.
            if(previousGameState == "play")
            {
                MediaPlayer.Play(calmMusic);
            }
        }


        public void SwitchToPlay(object sender, EventArgs e)
        {
            // Stopping the song here hands playback to the play state, which starts its own song
            // when made active.
            buttonClick.Play(VOLUME, 0.0f, 0.0f);
            MediaPlayer.Stop();
            // Each switch handler sets its own flag and clears the other two, so after a click
            // exactly one flag is true until the setters change them.
            switchToPlayBool = true;
            switchToHighscoreBool = false;
            switchToCreditsBool = false;
        }

        public void SwitchToHighscore(object sender, EventArgs e)
        {
            buttonClick.Play(VOLUME, 0.0f, 0.0f);
            switchToHighscoreBool = true;
            switchToPlayBool = false;
            switchToCreditsBool = false;
        }

        public void SwitchToCredits(object sender, EventArgs e)
        {
            buttonClick.Play(VOLUME, 0.0f, 0.0f);
            switchToCreditsBool = true;
            switchToPlayBool = false;
            switchToHighscoreBool = false;
        }

        public bool GetSwitchToPlay()
        {
            // The flag stays true until SetSwitchToPlay(false) clears it from outside.
            return switchToPlayBool;
        }

        public bool GetSwitchToHighscore()
        {
            return switchToHighscoreBool;
        }

        public bool GetSwitchToCredits()
        {
            return switchToCreditsBool;
        }

        public void SetSwitchToPlay(bool switchToPlayBool)
        {
            this.switchToPlayBool = switchToPlayBool;
        }

        public void SetSwitchToHighscore(bool switchToHighscoreBool)
        {
            this.switchToHighscoreBool = switchToHighscoreBool;
        }

        public void SetSwitchToCredits(bool switchToCreditsBool)
        {
            this.switchToCreditsBool = switchToCreditsBool;
        }

        public void Exit(object sender, EventArgs e)
        {
            buttonClick.Play(VOLUME, 0.0f, 0.0f);
            // Exit changes no switch flag; leaving is done by home.Quit.
            home.Quit();
        }
    }
}
