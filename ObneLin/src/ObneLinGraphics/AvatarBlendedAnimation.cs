/*
 * Produces one array of avatar bone matrices per update from two custom animation players, exposed
 * read-only through BoneTransforms. Play stores a target player with its own update and loop flags
 * and resets the blend clock. Each UpdateCustom, or Update, which only forwards to it, advances
 * the players whose update flag is set, then either copies the current bones or blends toward the
 * target. When the blend clock reaches blendTotalTime, the target takes over as current and its
 * flags carry over. CurrentPosition, Length and IsBlending report the target while one is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using AvatarAnimations;

// Blends between two avatar animations.  The current animation is played on its own until
// a new one is requested with Play(); the bones are then interpolated from the current
// animation to the target over a short blend time, after which the target becomes current.
namespace ObneLinGraphics
{
    public class AvatarBlendedAnimation
    {
        /// <summary>
        /// UpdateCustom blends avatarBones.Length entries and copies the current bones into this
        /// array, so each player's bone list must match this size.
        /// </summary>
        private Matrix[] avatarBones = new Matrix[71];
        private ReadOnlyCollection<Matrix> boneTransforms;
        /// <summary>
        /// The wrapper is created once over avatarBones, so callers holding it see every later
        /// write without refetching.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get
            {
                return boneTransforms;
            }
        }

        private CustomAvatarAnimationPlayer currentCustomAnimation;
        private CustomAvatarAnimationPlayer targetCustomAnimation;

        private bool currentLoop = true;
        private bool targetLoop;

        private bool currentUpdate = true;
        private bool targetUpdate = true;

        /// <summary>
        /// During a blend this reports the animation being blended toward, not the one fading out.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get
            {
                if (targetCustomAnimation != null)
                {
                    return targetCustomAnimation.CurrentPosition;
                }
                else
                {
                    return currentCustomAnimation.CurrentPosition;
                }
            }
        }

        public TimeSpan Length
        {
            get
            {
                if (targetCustomAnimation != null)
                {
                    return targetCustomAnimation.Length;
                }
                else
                {
                    return currentCustomAnimation.Length;
                }
            }
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool Test
        {
            get
            {
                return true;
            }
        }

        private TimeSpan blendCurrentTime;
        /// <summary>
        /// Blends last 100 ms of elapsed animation time.
        /// </summary>
        private TimeSpan blendTotalTime = new TimeSpan(0, 0, 0, 0, 100); // 0.1 sec

        public bool IsBlending
        {
            get
            {
                return (targetCustomAnimation != null);
            }
        }

        /// <summary>
        /// The starting animation loops. With update false it is never advanced and holds its
        /// current pose.
        /// </summary>
        public AvatarBlendedAnimation(CustomAvatarAnimationPlayer startingAnimation, bool update)
        {
            currentCustomAnimation = startingAnimation;
            currentUpdate = update;
            boneTransforms = new ReadOnlyCollection<Matrix>(avatarBones);
        }

        public void UpdateCustom(TimeSpan elapsedAnimationTime)
        {
            // First, update the current and target animations

            if (currentUpdate)
            {
                currentCustomAnimation.Update(elapsedAnimationTime, currentLoop);
            }

            if (targetCustomAnimation == null)
            {
                // No animation to blend, replicate the current animation bones and continue
                currentCustomAnimation.BoneTransforms.CopyTo(avatarBones, 0);
                return;
            }
            else
            {
                if (targetUpdate)
                {
                    targetCustomAnimation.Update(elapsedAnimationTime, targetLoop);
                }
            }

            // Both lists are captured before a possible switch below, so the final blended frame
            // uses fraction 1 and equals the target pose.
            IList<Matrix> current = currentCustomAnimation.BoneTransforms;
            IList<Matrix> target = targetCustomAnimation.BoneTransforms;

            blendCurrentTime += elapsedAnimationTime;

            // Example: two updates of 16 ms give 32 / 100 = 0.32 of the way toward the target.
            float blendFraction = (float)(blendCurrentTime.TotalSeconds / blendTotalTime.TotalSeconds);

            if (blendFraction >= 1.0f)
            {
                // make the transition

                currentCustomAnimation = targetCustomAnimation;
                // The target's update and loop flags become current, so a non-looping target stays
                // non-looping after the switch.
                currentUpdate = targetUpdate;
                currentLoop = targetLoop;
                targetCustomAnimation = null;

                blendFraction = 1.0f;
            }

            Quaternion q1;
            Quaternion q2;
            Quaternion slerpedQuaternion;
            Vector3 slerpedTranslation;
            for (int i = 0; i < avatarBones.Length; i++)
            {
                // Rotations are slerped as quaternions while translations are lerped separately,
                // and the two are recombined below.
                q1 = Quaternion.CreateFromRotationMatrix(current[i]);
                q2 = Quaternion.CreateFromRotationMatrix(target[i]);
                Quaternion.Slerp(ref q1, ref q2, blendFraction, out slerpedQuaternion);

                Matrix cb = current[i];
                Vector3 cbT = cb.Translation;
                Vector3 tbT = target[i].Translation;
                Vector3.Lerp(ref cbT, ref tbT, blendFraction, out slerpedTranslation);

                // Rotation is applied before translation, so each bone turns about its own origin
                // and is then moved.
                avatarBones[i] = Matrix.CreateFromQuaternion(slerpedQuaternion) *
                                 Matrix.CreateTranslation(slerpedTranslation);
            }
        }

        public void Update(TimeSpan elapsedAnimationTime)
        {
            UpdateCustom(elapsedAnimationTime);
        }

        public void Play(CustomAvatarAnimationPlayer nextAnimation, bool update, bool loop)
        {
            // Calling Play mid-blend replaces the target and restarts the 100 ms clock, while the
            // outgoing animation stays current.
            targetCustomAnimation = nextAnimation;

            // With update false the target keeps its current position and is blended toward as a
            // still pose.
            if (update)
            {
                // Restart the new animation from the beginning
                targetCustomAnimation.CurrentPosition = TimeSpan.Zero;
            }

            targetUpdate = update;
            targetLoop = loop;
            blendCurrentTime = TimeSpan.Zero;
        }
    }
}
