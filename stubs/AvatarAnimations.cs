// Stands in for the outside avatar animation library (namespace AvatarAnimations, a copy of the XNA
// Custom Avatar Animation sample) that ObneLinGraphics.AvatarBlendedAnimation uses. It has no
// keyframes: the clock runs over Length while every one of the 71 bones stays at identity.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using XnaStandIns;

namespace AvatarAnimations
{
    public class CustomAvatarAnimationPlayer
    {
        TimeSpan currentPosition;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length)
        {
            if (length < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            Name = name;
            Length = length;
        }

        internal string Name { get; }
        public TimeSpan Length { get; }
        public ReadOnlyCollection<Matrix> BoneTransforms => AvatarPose.Identity;

        // Setting clamps to 0..Length.
        public TimeSpan CurrentPosition
        {
            get => currentPosition;
            set => currentPosition = AvatarPose.Advance(value, TimeSpan.Zero, Length, false);
        }

        // Advances by elapsedAnimationTime, wrapping when loop is set and stopping at the end otherwise.
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            currentPosition = AvatarPose.Advance(currentPosition, elapsedAnimationTime, Length, loop);
        }
    }
}
