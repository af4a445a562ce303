/*
 * Runs one round of a vertical platform jumper. Init builds a fixed starting layout and a new
 * Player. Each running Update moves the player and, once the player has moved, the platform
 * entities; it then resolves landings and spike hits and replaces platforms that leave the bottom
 * with random ones above the topmost. A spike hit from above or falling past the window ends the
 * round, and CheckHighscore compares the score with highscore.txt and rewrites it. LoadContent
 * must run before MadeActive, since Init and Update use its textures and buttons.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Home
{
    class Play : GameState
    {

        private Song playMusic;
        private SoundEffect jumpSound;
        private SoundEffect dyingSound;
        private SpriteFont scoreFont, textFont;
        private Texture2D playerTexture;
        private Texture2D platformTexture;
        private Texture2D startPlatformTexture;
        private Texture2D spikeTexture;
        private Texture2D rectTexture;
        private Texture2D pauseButtonTexture;
        private Texture2D pauseButtonTextureHovered;
        private Texture2D continueButtonTexture;
        private Texture2D continueButtonTextureHovered;
        private Texture2D returnToMenuButtonTexture;
        private Texture2D returnButtonTextureHovered;
        private SoundEffect buttonClick;
        private KeyboardState currentState;
        private KeyboardState previousState;
        private List<Entity> entities = new List<Entity>();
        private Player player;
        private int windowWidth, windowHeight, platformsToCreate;
        /// <summary>
        /// Pixels of the player's height that may overlap a platform's top while the contact still
        /// counts as a landing.
        /// </summary>
        private int landingTolerance = 10;
        private long currentScore;
        private bool gameStarted, gameOver, newHighscore, paused, returnToMenuBool;
        private readonly string fileName = "highscore.txt";
        private const float VOLUME = 0.25f;
        private const float TRANSPARENT = 0.3f;
        /// <summary>
        /// Random platforms created while currentScore is above this value get their spike enabled.
        /// currentScore rises by one per running Update.
        /// </summary>
        private int difficulty = 1000; // changes if player score is above this value
        /// <summary>
        /// Shift of the "Beat me" text centre from the window middle. With a 600-pixel window, the
        /// text is centred at x 525.
        /// </summary>
        private const int OFFSET = 225;
        private Highscore highscore;
        private String highscoreToBeat;
        private Random random;
        private Button pauseButton;
        private Button restartButton;
        private Button returnToMenuButton;


        public Play(SpriteFont scoreFont, SpriteFont textFont, int windowWidth, int windowHeight, Texture2D returnToMenuButtonTexture, Texture2D returnButtonTextureHovered, SoundEffect buttonClick, ref Highscore highscore)
        {
            this.windowWidth = windowWidth;
            this.windowHeight = windowHeight;
            this.scoreFont = scoreFont;
            this.textFont = textFont;
            this.returnToMenuButtonTexture = returnToMenuButtonTexture;
            this.returnButtonTextureHovered = returnButtonTextureHovered;
            this.buttonClick = buttonClick;
            this.highscore = highscore;
            random = new Random();
        }

        public override void LoadContent(ContentManager Content, SpriteBatch spriteBatch)
        {
            playMusic = Content.Load<Song>("Music/playMusic");
            jumpSound = Content.Load<SoundEffect>("Music/jump");
            dyingSound = Content.Load<SoundEffect>("Music/dying");
            playerTexture = Content.Load<Texture2D>("player");
            startPlatformTexture = Content.Load<Texture2D>("earth");
            platformTexture = Content.Load<Texture2D>("platform");
            spikeTexture = Content.Load<Texture2D>("spikes");

            Texture2D restartButtonTexture = Content.Load<Texture2D>("ButtonTexture/restart_button");
            Texture2D restartButtonTextureHover = Content.Load<Texture2D>("ButtonTexture/restart_button_hover");

            pauseButtonTexture = Content.Load<Texture2D>("ButtonTexture/pause_button");
            pauseButtonTextureHovered = Content.Load<Texture2D>("ButtonTexture/pause_button_hover");
            continueButtonTexture = Content.Load<Texture2D>("ButtonTexture/continue_button");
            continueButtonTextureHovered = Content.Load<Texture2D>("ButtonTexture/continue_button_hover");


            pauseButton = new Button(10, 10, 50, 50, pauseButtonTexture, pauseButtonTextureHovered);

            pauseButton.onClick += PauseGame;


            restartButton = new Button(200, 450, 200, 100, restartButtonTexture, restartButtonTextureHover);

            restartButton.onClick += RestartGame;


            returnToMenuButton = new Button(250, 550, 100, 50, returnToMenuButtonTexture, returnButtonTextureHovered);

            returnToMenuButton.onClick += ReturnToMenu;
        }

        public override void Update(GameTime gameTime)
        {
            // Keys act on release: down in previousState and up now, so holding a key fires once.
            // previousState is stored at the end of every Update, paused or not, so no edge is
            // lost across a pause.
            currentState = Keyboard.GetState();

            if (!gameOver) 
            {
                // The pause button keeps updating while paused, so a click can unpause. During
                // game over, only the restart and menu buttons respond.
                pauseButton.Update(gameTime);
                if(currentState.IsKeyUp(Keys.P) && previousState.IsKeyDown(Keys.P))
                {
                    PauseGame();
                }
            }
            else
            {
                restartButton.Update(gameTime);
                returnToMenuButton.Update(gameTime);
                if((currentState.IsKeyUp(Keys.Enter) && previousState.IsKeyDown(Keys.Enter)) || (currentState.IsKeyUp(Keys.R) && previousState.IsKeyDown(Keys.R)))
                {
                    RestartGame();
                }
            }


            if (!gameOver && !paused)
            {
                // Score and platform movement wait for gameStarted, which turns true once
                // player.GetMovedOnce() does. Until then, the opening layout stays still.
                if (gameStarted)
                {
                    currentScore++;
                }

                player.Update(gameTime);

                if (player.GetMovedOnce())
                {
                    gameStarted = true;
                }

                foreach (Entity entity in entities)
                {
                    if (gameStarted)
                    {
                        entity.Update(gameTime);
                    }

                    Rectangle playerRectangle = new Rectangle(player.GetX(), player.GetY(), player.GetWidth(), player.GetHeight());
                    Rectangle entityRectangle = new Rectangle(entity.GetX(), entity.GetY(), entity.GetWidth(), entity.GetHeight());
                    if (playerRectangle.Intersects(entityRectangle))
                    {
                        // The exact type is compared, so only Platform itself, not a subclass,
                        // takes part in landing.
                        if (entity.GetType() == typeof(Platform))
                        {
                            // Landing counts only if the player's top is above the platform top
                            // minus (player height - landingTolerance), meaning nearly all of the
                            // player is above it. With height 38 and landingTolerance 10 the
                            // player's y must be over 28 above the platform's y.
                            if (player.GetY() < entity.GetY() - (player.GetHeight() - landingTolerance) && !(player.GetIsOnPlatform()))
                            {
                                player.SetIsOnPlatform(true); // set platform check to true;
                                player.SetPlatform(entity);
                                player.SetIsFalling(false);

                            }
                            else
                            {
                                // An overlap that is not a landing from above calls CancelJump,
                                // but only when the player is neither on a platform nor falling.
                                if(!player.GetIsOnPlatform() && !player.GetIsFalling())
                                {
                                    player.CancelJump();
                                }
                            }
                        }
                    }

                    // Spikes are tested for every platform carrying one, whether or not the player
                    // touches the platform. A hit kills only if the player's top is over half the
                    // spike's height above the spike's top and y grew since the last frame.
                    // Example: a spike at y 400 with height 20 needs player y below 390 and rising
                    // in value.
                    if(entity.GetType() == typeof(Platform) && entity.GetSpike() != null)
                    {
                        Spike spike = entity.GetSpike();
                        Rectangle spikeRectangle = new Rectangle(spike.GetX(), spike.GetY(), spike.GetWidth(), spike.GetHeight());
                        if(playerRectangle.Intersects(spikeRectangle) && player.GetY() < spike.GetY() - spike.GetHeight()/2 && player.GetY() > player.GetPreviousY())
                        {
                            gameOver = true;
                            dyingSound.Play(VOLUME, 0.0f, 0.0f);
                            CheckHighscore();
                        }
                    }

                    

                    // An entity is off screen once its top is more than one player height below
                    // the window, e.g. y > 838 for an 800-pixel window and height 38. The disabled
                    // check makes each one count once.
                    if (entity.GetY() > windowHeight + player.GetHeight() && !entity.GetDisabled())
                    {
                        entity.SetDisabled(true);
                        platformsToCreate++;
                    }

                }


                // Platforms are added after the loop because a List cannot change while foreach
                // enumerates it. Each new platform is placed relative to the topmost entity,
                // including ones added earlier in this loop, so several replacements stack upward.
                for (int i = 0; i < platformsToCreate; i++)
                {
                    CreatePlatform();
                }

                platformsToCreate = 0;

                List<int> toRemove = new List<int>();
                int m = 0;
                foreach (Entity entity in entities)
                {
                    if (entity.GetDisabled())
                    {
                        toRemove.Add(m);
                    }
                    m++;
                }
                // Indexes were gathered in ascending order, so they are removed from the last one
                // down: each RemoveAt shifts only later items, and the earlier indexes still point
                // at the disabled ones.
                for (int i = toRemove.Count - 1; i >= 0; i--)
                {
                    entities.RemoveAt(toRemove[i]);
                }



                if (player.GetY() > windowHeight)
                {
                    gameOver = true;
                    dyingSound.Play(VOLUME, 0.0f, 0.0f);
                    CheckHighscore();
                }
            }
            

            previousState = currentState;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Translucent overlay texture, created on the first frame and kept.
            if (rectTexture == null)
            {
                rectTexture = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                rectTexture.SetData(new[] { Color.White });
            }

            player.Draw(gameTime, spriteBatch);

            foreach (Entity entity in entities)
            {
                entity.Draw(gameTime, spriteBatch);
            }

            if (!gameOver)
            {
                // The score is centred by subtracting half its measured width from the window
                // middle.
                spriteBatch.DrawString(scoreFont, currentScore.ToString(), new Vector2(windowWidth / 2 - scoreFont.MeasureString(currentScore.ToString()).X / 2, 20), Color.Black);
                pauseButton.Draw(gameTime, spriteBatch);
                // The line is skipped when Highscore returned "no_highscore" instead of a score.
                if(highscoreToBeat != "no_highscore") {
                    spriteBatch.DrawString(textFont, "Beat me: " + highscoreToBeat, new Vector2(windowWidth / 2 + OFFSET - textFont.MeasureString("Beat me: " + highscoreToBeat).X / 2, 15), Color.Black);
                }
                
            }
            else
            {
                // Game-over panel, with the same rectangle and tint as the menu's panel.
                spriteBatch.Draw(rectTexture, new Rectangle(100, 200, 400, 450), Color.White * TRANSPARENT);

                if (newHighscore) spriteBatch.DrawString(scoreFont, "New Highscore!", new Vector2(150, 250), Color.Black);
                else spriteBatch.DrawString(scoreFont, "Your score:", new Vector2(180, 250), Color.Black);


                spriteBatch.DrawString(scoreFont, currentScore.ToString(), new Vector2(280, 320), Color.Black);
                restartButton.Draw(gameTime, spriteBatch);
                returnToMenuButton.Draw(gameTime, spriteBatch);
            }

            // The control hints depend only on gameStarted, so they stay until the first move.
            if (!gameStarted)
            {
                spriteBatch.DrawString(textFont, "W/Arrow UP/Space = Jump", new Vector2(10, 725), Color.White);
                spriteBatch.DrawString(textFont, "A/Arrow Left = left   D/Arrow Right = right", new Vector2(10, 745), Color.White);
                spriteBatch.DrawString(textFont, "HINT: Jellybean climbs the Edges of near Platforms", new Vector2(10, 765), Color.White);
            }



        }

        public override void MadeActive(String previousGameState)
        {
            MediaPlayer.Play(playMusic);
            // Every activation starts a fresh round, so a round left for the menu is never
            // resumed.
            Init();
        }

        /// <summary>
        /// Resets the flags and score, reads the score to beat, and rebuilds the list. The new
        /// layout is a full-width ground strip plus five spikeless 150x30 platforms climbing to
        /// windowHeight - 845. A new Player replaces the old one at (275, windowHeight - 200).
        /// </summary>
        private void Init()
        {
            MediaPlayer.Play(playMusic);
            MediaPlayer.IsRepeating = true;
            gameOver = false;
            newHighscore = false;

            gameStarted = false;
            currentScore = 0;
            // This is read once per round, so a score written at the end of this round shows only
            // after the next Init.
            highscoreToBeat = highscore.GetHighscore();

            entities.Clear();
            CreatePlatform(0, windowHeight - 100, windowWidth, 100, startPlatformTexture, null, false);
            CreatePlatform(100, windowHeight - 250, 150, 30, platformTexture, null, false);
            CreatePlatform(350, windowHeight - 340, 150, 30, platformTexture, null, false);
            CreatePlatform(200, windowHeight - 540, 150, 30, platformTexture, null, false);
            CreatePlatform(100, windowHeight - 690, 150, 30, platformTexture, null, false);
            CreatePlatform(400, windowHeight - 845, 150, 30, platformTexture, null, false);

            player = new Player(275, windowHeight - 200, 50, 38, playerTexture, Color.Yellow, windowWidth, windowHeight, jumpSound);
        }

        /// <summary>
        /// Adds one 150x30 platform above the entity with the smallest y. The search starts from
        /// (0, 800), so that point is the reference when no entity lies above y 800. The reference
        /// top-left is shifted by half the new platform's size to a centre, and a centre point is
        /// sampled until it fits. That point is then turned back into a top-left corner.
        /// </summary>
        public void CreatePlatform()
        {
            int lowestY = 800;
            int lowestX = 0;

            int platformWidth = 150;
            int platformHeight = 30;

            foreach (Entity entity in entities)
            {
                int entityY = entity.GetY();
                if (entityY < lowestY)
                {
                    lowestY = entityY;
                    lowestX = entity.GetX();
                }
            }

            lowestX = lowestX + platformWidth / 2;
            lowestY = lowestY + platformHeight / 2;

            int xMin = 50;
            int yMin = 125;
            int xMax = 320;
            int yMax = 200;
            int edgeDistanceMin = 120; // jump cannot reach these values
            int xNew;
            int yNew;

            // Rejection sampling: x anywhere in the window, y in [-400, 0). The tests are 50..320
            // horizontal and 125..200 vertical distance from that centre.
            // The loop has no limit and only ends when such a point is found.
            do
            {
                xNew = random.Next(0, windowWidth);
                yNew = random.Next(-400, 0);


                int distanceX = Math.Abs(xNew - lowestX);
                int distanceY = Math.Abs(yNew - lowestY);
                // The distance to the nearer side of the window.
                int edgeDistance;
                if (xNew < windowWidth / 2)
                {
                    edgeDistance = xNew;
                }
                else
                {
                    edgeDistance = Math.Abs(windowWidth - xNew);
                }


                // Example, 600x800 window: the topmost platform at (400, -45) gives a reference of
                // (475, -30). y must fall in -230..-155. x must be in 155..425, because the gap
                // rule allows 155..425 or 525..795 and the edge rule allows 120..480. The
                // platform's top-left then lands in x 80..350, y -245..-170.
                if (distanceX >= xMin && distanceX <= xMax && distanceY >= yMin && distanceY <= yMax && edgeDistance >= edgeDistanceMin)
                {
                    break;
                }
            } while (true);
            xNew = xNew - platformWidth / 2;
            yNew = yNew - platformHeight / 2;
            entities.Add(new Platform(xNew, yNew, platformWidth, platformHeight, platformTexture, spikeTexture, (currentScore>difficulty)));
        }

        public void CreatePlatform(int x, int y, int w, int h, Texture2D platformTexture, Texture2D spikeTexture, bool spikeEnabled)
        {
            entities.Add(new Platform(x, y, w, h, platformTexture, spikeTexture, spikeEnabled));
        }

        /// <summary>
        /// Used by the P key. Pausing suspends the music and gives the button the continue
        /// textures; unpausing resumes the music and restores the pause textures. The button
        /// overload below also plays the click sound.
        /// </summary>
        public void PauseGame()
        {
            paused = !paused;
            if (paused)
            {
                MediaPlayer.Pause();
                pauseButton.SetTexture(continueButtonTexture);
                pauseButton.SetHover(continueButtonTextureHovered);

            }
            else
            {
                MediaPlayer.Resume();
                MediaPlayer.IsRepeating = true;
                pauseButton.SetTexture(pauseButtonTexture);
                pauseButton.SetHover(pauseButtonTextureHovered);
            }
            
        }

        public void PauseGame(object sender, EventArgs e)
        {
            paused = !paused;
            buttonClick.Play(VOLUME, 0.0f, 0.0f);
            if (paused)
            {
                MediaPlayer.Pause();
                pauseButton.SetTexture(continueButtonTexture);
                pauseButton.SetHover(continueButtonTextureHovered);

            }
            else
            {
                MediaPlayer.Resume();
                MediaPlayer.IsRepeating = true;
                pauseButton.SetTexture(pauseButtonTexture);
                pauseButton.SetHover(pauseButtonTextureHovered);
            }
        }

        public void RestartGame()
        {
            Init();
        }

        public void RestartGame(object sender, EventArgs e)
        {
            buttonClick.Play(VOLUME, 0.0f, 0.0f);
            Init();
        }

        public void ReturnToMenu()
        {
            // Stops the music and raises the flag read through GetReturnToMenu. The round stays as
            // it is until MadeActive runs Init again.
            MediaPlayer.Stop();
            returnToMenuBool = true;
        }

        public void ReturnToMenu(object sender, EventArgs e)
        {
            buttonClick.Play(VOLUME, 0.0f, 0.0f);
            MediaPlayer.Stop();
            returnToMenuBool = true;
        }

        

        public Boolean GetReturnToMenu()
        {
            return returnToMenuBool;
        }

        /// <summary>
        /// Nothing in this class clears the flag, so outside code must reset it here after acting
        /// on it.
        /// </summary>
        public void SetReturnToMenu(Boolean returnToMenuBool)
        {
            this.returnToMenuBool = returnToMenuBool;
        }

        public Boolean GetGameOver()
        {
            return gameOver;
        }

        /// <summary>
        /// Sets newHighscore when highscore.txt is missing or holds a number below currentScore,
        /// and in that case overwrites the file with currentScore. An equal score is not new.
        /// Example: a stored 1200 and a score of 1500 show "New Highscore!", and the file becomes
        /// 1500.
        /// </summary>
        public void CheckHighscore()
        {

            if (File.Exists(fileName))
            {
                long storedHighscore;
                storedHighscore = long.Parse(File.ReadAllText(fileName));
                if(currentScore > storedHighscore)
                {
                    newHighscore = true;
                }
            }
            else
            {
                newHighscore = true;
            }

            if (newHighscore)
            {
                File.WriteAllText(fileName, currentScore.ToString());
            }
        }
    }
}
