using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace Home
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    class Home : Game
    {
        // Constants
        private const int WINDOW_WIDTH = 600;
        /// <summary>
        /// These sizes set the back buffer and are passed to every state for layout and clamping.
        /// </summary>
        private const int WINDOW_HEIGHT = 800;

        // Game stuff
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        // Different Fonts
        private SpriteFont eraserDust;

        // Different states
        private Menu menu;
        private Highscore highscore;
        private Play play;
        private Credits credits;

        /// <summary>
        /// Holds one of "menu", "highscore", "credits" or "play". Any other value makes Update and
        /// Draw do nothing.
        /// </summary>
        private string gameState;

        private Texture2D background;
        public Home()
        {
            this.graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            this.graphics.PreferredBackBufferWidth = WINDOW_WIDTH;
            this.graphics.PreferredBackBufferHeight = WINDOW_HEIGHT;
            this.graphics.ApplyChanges();
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            gameState = "menu";

            spriteBatch = new SpriteBatch(GraphicsDevice);

            eraserDust = Content.Load<SpriteFont>("Font/EraserDust");
            SpriteFont eraserDust12 = Content.Load<SpriteFont>("Font/EraserDust12");

            background = Content.Load<Texture2D>("background");

            // Textures
            Texture2D menuBackground = Content.Load<Texture2D>("menu_background");
            Texture2D button = Content.Load<Texture2D>("ButtonTexture/return_button");
            Texture2D buttonHovered = Content.Load<Texture2D>("ButtonTexture/return_button_hover");

            // Sounds
            SoundEffect buttonClick = Content.Load<SoundEffect>("Music/jump");

            // The menu gets this game instance so it can call Quit.
            menu = new Menu(menuBackground, WINDOW_WIDTH, WINDOW_HEIGHT, buttonClick, this);
            highscore = new Highscore(menuBackground, eraserDust, WINDOW_WIDTH, WINDOW_HEIGHT, button, buttonHovered, buttonClick);
            // Play gets the Highscore instance, which it can query through GetHighscore. Passing
            // by ref only matters if the callee reassigns it.
            play = new Play(eraserDust, eraserDust12, WINDOW_WIDTH, WINDOW_HEIGHT, button, buttonHovered, buttonClick, ref highscore);
            credits = new Credits(menuBackground, eraserDust12, WINDOW_WIDTH, WINDOW_HEIGHT, button, buttonHovered, buttonClick);

            // Each state builds its buttons here. Update and Draw would hit null buttons if this
            // were skipped.
            menu.LoadContent(Content, spriteBatch);
            highscore.LoadContent(Content, spriteBatch);
            credits.LoadContent(Content, spriteBatch);
            play.LoadContent(Content, spriteBatch);



            base.LoadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Escape exits from any screen.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape)) { Exit(); }


            // Only the current state updates. A switch made below takes effect from the next
            // frame's update.
            if (gameState == "menu") { menu.Update(gameTime); }
            if (gameState == "highscore") { highscore.Update(gameTime); }
            if (gameState == "credits") { credits.Update(gameTime); }
            if (gameState == "play") { play.Update(gameTime); }

            // The transition checks run after the updates so a click this frame switches at once.
            // All menu flags are cleared so no second switch fires next frame.
            if (gameState == "menu" && menu.GetSwitchToPlay())
            {
                gameState = "play";
                menu.SetSwitchToPlay(false);
                menu.SetSwitchToHighscore(false);
                menu.SetSwitchToCredits(false);
                play.MadeActive("menu");
            }

            if (gameState == "menu" && menu.GetSwitchToHighscore())
            {
                gameState = "highscore";
                menu.SetSwitchToPlay(false);
                menu.SetSwitchToHighscore(false);
                menu.SetSwitchToCredits(false);
                highscore.MadeActive("menu");
            }

            if (gameState == "menu" && menu.GetSwitchToCredits())
            {
                gameState = "credits";
                menu.SetSwitchToPlay(false);
                menu.SetSwitchToHighscore(false);
                menu.SetSwitchToCredits(false);
                credits.MadeActive("menu");
            }

            // The return flag must be reset, or the state would bounce straight back to the menu
            // the next time it is opened.
            if (gameState == "highscore" && highscore.GetReturnToMenu())
            {
                gameState = "menu";
                highscore.SetReturnToMenu(false);
                menu.MadeActive("highscore");
            }

            if (gameState == "credits" && credits.GetReturnToMenu())
            {
                gameState = "menu";
                credits.SetReturnToMenu(false);
                menu.MadeActive("credits");
            }

            // No state is switched twice per frame, since each check also requires the current
            // gameState.
            if(gameState == "play" && play.GetReturnToMenu())
            {
                gameState = "menu";
                play.SetReturnToMenu(false);
                menu.MadeActive("play");
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // One Begin/End pair wraps all state drawing, so states must not call Begin or End
            // themselves.
            spriteBatch.Begin();

            if (gameState == "menu") { menu.Draw(gameTime, spriteBatch); }
            if (gameState == "highscore") { highscore.Draw(gameTime, spriteBatch); }
            if (gameState == "credits") { credits.Draw(gameTime, spriteBatch); }
            if (gameState == "play") 
            {
                // Play has no background of its own, so the host draws it behind the play screen.
                spriteBatch.Draw(background, new Rectangle(0, 0, WINDOW_WIDTH, WINDOW_HEIGHT), Color.White);
                play.Draw(gameTime, spriteBatch); 
            }


            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Public so the menu can close the game.
        /// </summary>
        public void Quit()
        {
            Exit();
        }
    }
}
