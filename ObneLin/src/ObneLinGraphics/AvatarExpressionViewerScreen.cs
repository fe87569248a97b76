#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using ObneLinGraphics;
using ObneLin.GameStateManagement;
using CalypsoHelper;
#endregion

namespace ObneLinGraphics
{
    /// <summary>
    /// Gives players control over the facial expression of their avatar
    /// by pressing individual gamepad buttons belonging to that facial
    /// feature's slider. Keep in mind that this is only meant to be
    /// a tool to explore expressions. In a game, you would usually
    /// only have a single button map to a single expression.
    /// </summary>
    class AvatarExpressionViewerScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Avatar description, renderer, animation and expression are created in LoadContent, so
        /// they are unset until that has run.
        /// </summary>
        AvatarDescription avatarDesc;
        AvatarRenderer avatarRenderer;
        AvatarAnimation avatarAnimation;
        AvatarExpression customExpression;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructs AvatarExpressionViewerScreen
        /// </summary>
        public AvatarExpressionViewerScreen()
        {
            // The debug text callback reads customExpression, so it only yields text after
            // LoadContent has assigned the expression.
            Text.AddDebugText("", GetAvatarExpression);
        }
        #endregion

        /// <summary>
        /// Builds one line listing the five slider values, in the order eyebrows, eyes, mouth, as
        /// the enum names.
        /// </summary>
        protected string GetAvatarExpression()
        {
            string Expression = "Left Eyebrow: " + customExpression.LeftEyebrow.ToString() + ", ";
            Expression += "Right Eyebrow: " + customExpression.RightEyebrow.ToString() + ", ";
            Expression += "Left Eye: " + customExpression.LeftEye.ToString() + ", ";
            Expression += "Right Eye: " + customExpression.RightEye.ToString() + ", ";
            Expression += "Mouth: " + customExpression.Mouth.ToString();
            return Expression;
        }

        /// <summary>
        /// Load Graphics Content
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            // Loads the avatar and creates an AvatarRenderer.
            // We can change the avatar's expression by
            // creating an AvatarExpression value and using
            // it as a parameter for the AvatarRenderer's Draw function.
            // Remember that this is only an example of how expressions
            // can be used. Typical uses of expressions will consist
            // only of a single button per unique facial expression.
            avatarDesc = Functions.TryToLoadUserAvatar();
            // The renderer loads asynchronously; Update only advances the animation once its State
            // is Ready.
            avatarRenderer = new AvatarRenderer(avatarDesc, true);
            // Plays the first standing animation on the avatar.
            avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
            // Calling the AvatarExpression's default constructor sets all of
            // an expression's sliders to their neutral position. We will be
            // changing the individual sliders based on button press.
            customExpression = new AvatarExpression();
            // Transformation matrices to position, point, and shape
            // our Avatar Renderer's viewport. Feel free to experiment
            // with these values [and notice the immediate impact on
            // the rendered avatar's presentation].
            avatarRenderer.World = Matrix.CreateRotationY
             (MathHelper.ToRadians(180));
            // A 45 degree field of view with a near plane of 0.01 and a far plane of 200, using
            // the current viewport aspect ratio, so a 1280x720 viewport gives about 1.78.
            avatarRenderer.Projection = Matrix.CreatePerspectiveFieldOfView
             (MathHelper.ToRadians(45), ScreenManager.GraphicsDevice.Viewport.AspectRatio, 0.01f, 200);
            // The camera sits 3 units in front at height 1 and looks level at the point 1 unit up.
            // The 180 degree world rotation turns the avatar to face it.
            avatarRenderer.View = Matrix.CreateLookAt(new Vector3(0, 1, 3),
             new Vector3(0, 1, 0), Vector3.Up);
        }

        #region Handle Input

        /// <summary>
        /// Controls expression of an avatar based on a user's button presses.
        /// </summary>
        /// <param name="input">Mapping for gamepad input</param>
        public override void HandleInput(InputState input)
        {
            // Only needed as the out argument of IsNewButtonPress; the value is not read.
            PlayerIndex playerIndex;

            // To stop viewing the animation, user will press Start
            if (input.IsNewButtonPress
                (
                Buttons.Start,
                ControllingPlayer,
                out playerIndex))
            {
                // ExitScreen does not return early, so the slider checks below still run in the
                // same frame.
                ExitScreen();
            }

            // Each press of the right shoulder moves the left eyebrow to its
            // next expression; after the last one it returns to neutral.
            if (input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer, out playerIndex))
            {
                // This button wraps at Raised, while the others wrap at the enum length minus one.
                // These agree only if Raised is the last eyebrow value.
                if (customExpression.LeftEyebrow != AvatarEyebrow.Raised)
                {
                    customExpression.LeftEyebrow++;
                }
                else
                {
                    customExpression.LeftEyebrow = AvatarEyebrow.Neutral;
                }
            }

            // The remaining buttons use the overload without ControllingPlayer, unlike Start and
            // RightShoulder.
            if (input.IsNewButtonPress(Buttons.LeftShoulder))
            {
                // Steps to the next value and wraps to Neutral after the last one. This assumes
                // the enum values run contiguously from zero, so that count minus one is the
                // highest value.
                if (customExpression.RightEyebrow < (AvatarEyebrow)Functions.GetEnumLength<AvatarEyebrow>() - 1)
                {
                    customExpression.RightEyebrow++;
                }
                else
                {
                    customExpression.RightEyebrow = AvatarEyebrow.Neutral;
                }
            }

            if (input.IsNewButtonPress(Buttons.RightTrigger))
            {
                if (customExpression.LeftEye < (AvatarEye)Functions.GetEnumLength<AvatarEye>() - 1)
                {
                    customExpression.LeftEye++;
                }
                else
                {
                    customExpression.LeftEye = AvatarEye.Neutral;
                }
            }

            if (input.IsNewButtonPress(Buttons.LeftTrigger))
            {
                if (customExpression.RightEye < (AvatarEye)Functions.GetEnumLength<AvatarEye>() - 1)
                {
                    customExpression.RightEye++;
                }
                else
                {
                    customExpression.RightEye = AvatarEye.Neutral;
                }
            }

            if (input.IsNewButtonPress(Buttons.A))
            {
                if (customExpression.Mouth < (AvatarMouth)Functions.GetEnumLength<AvatarMouth>() - 1)
                {
                    customExpression.Mouth++;
                }
                else
                {
                    customExpression.Mouth = AvatarMouth.Neutral;
                }
            }

            // Input is applied to the expression before the base screen handling.
            base.HandleInput(input);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Repeatedly invoked by Game.RunOneFrame to update animation
        /// of avatar.
        /// </summary>
        /// <param name="gameTime">Snapshot of timing values.</param>
        public override void Update(GameTime gameTime,
            bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Advancing the animation before the renderer is Ready is skipped. The true argument
            // makes the animation loop.
            if (avatarRenderer.State == AvatarRendererState.Ready)
            {
                avatarAnimation.Update(gameTime.ElapsedGameTime, true);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Called when it is time for the screen to draw itself.
        /// </summary>
        /// <param name="gameTime">Snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.SteelBlue);

            // The custom expression is passed on every draw, so slider changes show from the next
            // frame.
            avatarRenderer.Draw(avatarAnimation.BoneTransforms, customExpression);

            base.Draw(gameTime);
        }
        #endregion
    }
}
