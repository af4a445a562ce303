/*
 * A keyboard-driven player with gravity, jumping, ground walking and one sideways push per jump.
 * Other code sets isOnPlatform, platform and isFalling; Update then snaps the player to the
 * platform or applies gravity. Next it checks the jump keys against the previous frame, moves by
 * velocity, clamps to the window and applies walking. SetPlatform must be called before
 * isOnPlatform becomes true, because Update reads the platform's position whenever that flag is
 * set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Home
{
    class Player : Entity
    {
        /// <summary>
        /// Added to velocity_y once per elapsed millisecond; a 16 ms frame adds 0.08 px/ms.
        /// </summary>
        private double gravity = 0.005;
        /// <summary>
        /// Pixels per millisecond, with positive values pointing down the screen.
        /// </summary>
        private double velocity_y = 0;
        private double velocity_x = 0;
        private int WINDOW_WIDTH;
        private int WINDOW_HEIGHT;
        /// <summary>
        /// The y value before this frame's velocity step; returned by GetPreviousY.
        /// </summary>
        private int previousY;
        private bool isOnPlatform;
        private bool isJumping;
        private bool isFalling;
        /// <summary>
        /// Walking speed in pixels per ms.
        /// </summary>
        private const double walkingSpeed = 0.4;
        /// <summary>
        /// Set when a sideways push is given during a jump and cleared only on landing, so each
        /// jump gets at most one push.
        /// </summary>
        private bool impulseGiven;
        /// <summary>
        /// Set by the first jump or walking key press; nothing in this class clears it.
        /// </summary>
        private bool movedOnce;
        private const float VOLUME = 0.25f;
        /// <summary>
        /// Last frame's keyboard; comparing against it makes a jump fire only on the frame a key
        /// goes down, not while it is held.
        /// </summary>
        private KeyboardState previousState;
        /// <summary>
        /// Sideways speed in the air, in px/ms; ground walking uses walkingSpeed instead.
        /// </summary>
        private const double SPEED = 0.3;
        /// <summary>
        /// Read only while isOnPlatform is true.
        /// </summary>
        private Entity platform;
        /// <summary>
        /// Tint passed to SpriteBatch.Draw.
        /// </summary>
        private Color color;

        private SoundEffect jumpSound;

        public Player(int x, int y, int w, int h, Texture2D texture, Color color, int windowWidth, int windowHeight, SoundEffect jumpSound) : base(x, y, w, h, texture)
        {
            this.WINDOW_WIDTH = windowWidth;
            this.WINDOW_HEIGHT = windowHeight;
            this.jumpSound = jumpSound;
            this.color = color;
        }

        public override void Update(GameTime gameTime)
        {

            KeyboardState state = Keyboard.GetState();

            if (isOnPlatform)
            {
                // The player has walked off once fully left of the platform or past its right
                // edge. It is then in the air as after a jump, so no jump fires until it lands.
                if (x < platform.GetX() - w || x > platform.GetX() + platform.GetWidth())
                {
                    // For example, with a platform at x 100 and width 80 and a player 30 wide, the
                    // player stays on for x from 70 to 180; at x 69 or 181 it drops off.
                    isOnPlatform = false;
                    isJumping = true;
                }
                else
                {
                    // The player's bottom sinks 3 px into the platform: with the platform top at
                    // 500 and h 40, y becomes 463 and the bottom is at 503.
                    y = platform.GetY() - (h - 3);
                    velocity_y = 0;
                    velocity_x = 0;
                    impulseGiven = false;
                    isJumping = false;
                }
                
            }
            else
            {
                // The cap is checked before the add, so the result can overshoot slightly: 0.49 +
                // 0.08 = 0.57.
                if (velocity_y < 0.5)
                {
                    velocity_y += gravity * gameTime.ElapsedGameTime.Milliseconds;
                }
            }

            // Fires on a fresh press of Up, W or Space.
            if ((state.IsKeyDown(Keys.Up) && previousState.IsKeyUp(Keys.Up)) || (state.IsKeyDown(Keys.W) && previousState.IsKeyUp(Keys.W)) || (state.IsKeyDown(Keys.Space) && previousState.IsKeyUp(Keys.Space)))
            {
                if (!isJumping)
                {
                    jumpSound.Play(VOLUME, 0, 0);
                    // At 0.005 per ms, gravity brings -1.3 back to zero after about 1.3 / 0.005 =
                    // 260 ms.
                    velocity_y = -1.3;
                    isJumping = true;
                    isOnPlatform = false;
                    // If Left and Right are both held, Left wins, because impulseGiven is already
                    // true when the Right check runs.
                    if (state.IsKeyDown(Keys.Left) || state.IsKeyDown(Keys.A))
                    {
                        if (!impulseGiven)
                        {
                            velocity_x = -SPEED;
                            impulseGiven = true;
                        }
                    }
                    if (state.IsKeyDown(Keys.Right) || state.IsKeyDown(Keys.D))
                    {
                        if (!impulseGiven)
                        {
                            velocity_x = SPEED;
                            impulseGiven = true;
                        }
                    }
                    movedOnce = true;
                }
            }

            // Stacks on the gravity step above while the player is in the air, so falling
            // accelerates twice as fast below 0.5 and keeps accelerating up to 0.7.
            if (isFalling)
            {
                if (velocity_y < 0.7)
                {
                    velocity_y += gravity * gameTime.ElapsedGameTime.Milliseconds;
                }
            }

            // previousY is stored before the move, so a caller can compare the old and new
            // positions.
            previousY = y;
            // The cast truncates toward zero: at y 400 with velocity -1.3 over 16 ms, 400 - 20.8 =
            // 379.2 gives 379.
            y = (int)(y + velocity_y * gameTime.ElapsedGameTime.Milliseconds);
            x = (int)(x + velocity_x * gameTime.ElapsedGameTime.Milliseconds);

            // Keeps x within 0 to WINDOW_WIDTH - w after the velocity step.
            if (x < 0)
            {
                x = 0;
            }

            if (x > WINDOW_WIDTH - w)
            {
                x = WINDOW_WIDTH - w;
            }

            // Walking works only on the ground and moves x directly instead of setting velocity_x,
            // so it stops as soon as the key is released.
            if ((state.IsKeyDown(Keys.Right) && !isFalling && !isJumping) || (state.IsKeyDown(Keys.D) && !isFalling && !isJumping))
            {
                if (x < WINDOW_WIDTH - 50)
                {
                    x = (int)(x + walkingSpeed * gameTime.ElapsedGameTime.Milliseconds);
                    
                }
                movedOnce = true;
            }

            if ((state.IsKeyDown(Keys.Left) && !isFalling && !isJumping) || (state.IsKeyDown(Keys.A) && !isFalling && !isJumping))
            {
                if (x > 0)
                {
                    x = (int)(x - walkingSpeed * gameTime.ElapsedGameTime.Milliseconds);
                }
                movedOnce = true;
            }

            // Air steering with held keys: a jump that started without a direction still takes its
            // single push on the first frame Left or Right is down.
            if ((state.IsKeyDown(Keys.Left) && isJumping && !impulseGiven) || (state.IsKeyDown(Keys.A) && isJumping && !impulseGiven))
            {
                velocity_x = -SPEED;
                impulseGiven = true;
            }

            if ((state.IsKeyDown(Keys.Right) && isJumping && !impulseGiven) || (state.IsKeyDown(Keys.D) && isJumping && !impulseGiven))
            {
                velocity_x = SPEED;
                impulseGiven = true;
            }

            // Saved last, so the next frame's edge checks compare against this frame's keys.
            previousState = state;

            base.Update(gameTime);
        }


        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Rectangle(x, y, w, h), color);
            base.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Stops all motion and sets isFalling, which turns on the second gravity step until
        /// SetIsFalling(false) is called.
        /// </summary>
        public void CancelJump()
        {
            isFalling = true;
            velocity_y = 0;
            velocity_x = 0;
        }

        public void SetIsOnPlatform(bool isOnPlatform)
        {
            this.isOnPlatform = isOnPlatform;
        }

        public bool GetIsOnPlatform()
        {
            return this.isOnPlatform;
        }

        public bool GetIsJumping()
        {
            return this.isJumping;
        }

        public void SetIsFalling(bool isFalling)
        {
            this.isFalling = isFalling;
        }

        public bool GetIsFalling()
        {
            return this.isFalling;
        }

        public void SetPlatform(Entity platform)
        {
            this.platform = platform;
        }

        public bool GetMovedOnce()
        {
            return this.movedOnce;
        }

        public int GetPreviousY()
        {
            return this.previousY;
        }
    }
}
