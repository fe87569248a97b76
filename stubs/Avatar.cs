// Stands in for XNA 4.0's avatar API (assembly Microsoft.Xna.Framework.Avatar, namespace
// Microsoft.Xna.Framework.GamerServices), which MonoGame lacks. There are no avatar assets here:
// descriptions are opaque bytes (random, or derived from the gamertag), AvatarRenderer DRAWS
// NOTHING (it only records what it was handed), and AvatarAnimation is keyframe-less: its clock
// runs over a fixed length while every bone stays at identity.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Xna.Framework;
using XnaStandIns;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        // This stand-in's own description format: a fixed number of bytes, not all zero.
        internal const int DescriptionLength = 64;
        const string GetFromGamerOperation = "GetFromGamer";

        readonly byte[] description;

        internal AvatarDescription(byte[] description)
        {
            this.description = description;
        }

        public bool IsValid => description != null && description.Length == DescriptionLength
            && Array.Exists(description, b => b != 0);

        public static AvatarDescription CreateRandom()
        {
            var bytes = new byte[DescriptionLength];
            Random.Shared.NextBytes(bytes);
            bytes[0] |= 1;
            return new AvatarDescription(bytes);
        }

        // Completes at once with a description derived from the gamertag, the same on every call.
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            if (gamer == null)
            {
                throw new ArgumentNullException(nameof(gamer));
            }
            var bytes = new byte[DescriptionLength];
            for (int block = 0; block * 32 < DescriptionLength; block++)
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(block + ":" + gamer.Gamertag));
                Array.Copy(hash, 0, bytes, block * 32, Math.Min(32, DescriptionLength - block * 32));
            }
            bytes[0] |= 1;
            return CompletedAsyncResult.Complete(GetFromGamerOperation, new AvatarDescription(bytes), null, callback, state);
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return CompletedAsyncResult.End<AvatarDescription>(result, GetFromGamerOperation);
        }
    }

    // Renderer stand-in that DRAWS NOTHING: it keeps its matrices and records the last Draw call.
    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
            // No loading effect is ever shown: there is nothing to load.
            Description = avatarDescription ?? throw new ArgumentNullException(nameof(avatarDescription));
        }

        internal AvatarDescription Description { get; }

        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;

        // Nothing to load, so a valid description is ready at once.
        public AvatarRendererState State => Description.IsValid ? AvatarRendererState.Ready : AvatarRendererState.Unavailable;

        // Test read-outs of the last Draw call.
        internal AvatarExpression LastExpression { get; private set; }
        internal int LastBoneCount { get; private set; }
        internal int DrawCount { get; private set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
            if (bones == null)
            {
                throw new ArgumentNullException(nameof(bones));
            }
            if (bones.Count < AvatarPose.BoneCount)
            {
                throw new ArgumentException("An avatar needs " + AvatarPose.BoneCount + " bone transforms.", nameof(bones));
            }
            LastExpression = expression;
            LastBoneCount = bones.Count;
            DrawCount++;
        }
    }

    // Keyframe-less preset animation: CurrentPosition runs over Length, the bones stay at identity.
    public class AvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            if (!Enum.IsDefined(animationPreset))
            {
                throw new ArgumentOutOfRangeException(nameof(animationPreset));
            }
        }

        public TimeSpan Length { get; } = TimeSpan.FromSeconds(2);
        public TimeSpan CurrentPosition { get; private set; }
        public ReadOnlyCollection<Matrix> BoneTransforms => AvatarPose.Identity;

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition = AvatarPose.Advance(CurrentPosition, elapsedAnimationTime, Length, loop);
        }
    }

    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Wave,
        Clap,
        Celebrate,
    }

    // The default value is the neutral face.
    public struct AvatarExpression
    {
        public AvatarEyebrow LeftEyebrow { get; set; }
        public AvatarEyebrow RightEyebrow { get; set; }
        public AvatarEye LeftEye { get; set; }
        public AvatarEye RightEye { get; set; }
        public AvatarMouth Mouth { get; set; }
    }

    // Contiguous from 0 with Raised last: AvatarExpressionViewerScreen cycles up to Raised and to count - 1.
    public enum AvatarEyebrow
    {
        Neutral,
        Sad,
        Angry,
        Raised,
    }

    public enum AvatarEye
    {
        Neutral,
        Blink,
        Happy,
        Sad,
        Angry,
        Surprised,
    }

    public enum AvatarMouth
    {
        Neutral,
        Smile,
        Sad,
        Angry,
        Laugh,
        Surprised,
    }

    public enum AvatarRendererState
    {
        Loading,
        Ready,
        Unavailable,
    }

    // Only used as a bone index (cast to int); every value is below AvatarPose.BoneCount.
    public enum AvatarBone
    {
        Root,
        BackLower,
        BackUpper,
        Neck,
        Head,
        ShoulderLeft,
        ShoulderRight,
        HandLeft,
        HandRight,
    }
}
