// Shared plumbing for the Xbox-service stand-ins (GamerServices.cs, Avatar.cs, Storage.cs, Net.cs,
// AvatarAnimations.cs): the IAsyncResult every Begin*/End* pair hands out, the environment-flag
// reader, and the clock and bone set of the keyframe-less avatar animations.
// Nothing here stands in for an XNA type; it is internal to the stand-ins.
using System;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;

namespace XnaStandIns
{
    // The stand-ins finish their work inside Begin*, so every result is already complete: the wait
    // handle is set, the callback has run on the caller's thread, and End* only unpacks it.
    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        readonly ManualResetEvent waitHandle = new ManualResetEvent(true);

        CompletedAsyncResult(string operation, object result, Exception error, object state)
        {
            Operation = operation;
            Result = result;
            Error = error;
            AsyncState = state;
        }

        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle => waitHandle;
        public bool IsCompleted => true;
        public bool CompletedSynchronously => true;

        // Name of the Begin call that made this result; End checks it.
        public string Operation { get; }
        public object Result { get; }
        // Captured at Begin, rethrown by End.
        public Exception Error { get; }

        // Makes the completed result and invokes the callback synchronously before returning it.
        public static IAsyncResult Complete(string operation, object result, Exception error,
            AsyncCallback callback, object state)
        {
            var asyncResult = new CompletedAsyncResult(operation, result, error, state);
            callback?.Invoke(asyncResult);
            return asyncResult;
        }

        // Returns the result of a Begin call named operation, or rethrows the error it captured.
        public static T End<T>(IAsyncResult asyncResult, string operation)
        {
            if (asyncResult == null)
            {
                throw new ArgumentNullException(nameof(asyncResult));
            }
            if (!(asyncResult is CompletedAsyncResult done) || done.Operation != operation)
            {
                throw new ArgumentException("This IAsyncResult was not returned by Begin" + operation + ".",
                    nameof(asyncResult));
            }
            if (done.Error != null)
            {
                ExceptionDispatchInfo.Throw(done.Error);
            }
            return (T)done.Result;
        }
    }

    internal static class EnvironmentFlag
    {
        // True when the variable is "1" or "true" (any case), read at each call so tests may change it.
        public static bool IsSet(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return value != null && (value.Trim() == "1" || value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase));
        }
    }

    internal static class AvatarPose
    {
        // An XNA avatar skeleton has 71 bones.
        public const int BoneCount = 71;

        // The rest pose every keyframe-less animation reports: one identity matrix per bone.
        public static readonly ReadOnlyCollection<Matrix> Identity =
            new ReadOnlyCollection<Matrix>(Array.ConvertAll(new Matrix[BoneCount], m => Matrix.Identity));

        // Moves position by elapsed within [0, length]: wraps around when looping, else stops at the ends.
        public static TimeSpan Advance(TimeSpan position, TimeSpan elapsed, TimeSpan length, bool loop)
        {
            long ticks = position.Ticks + elapsed.Ticks;
            if (loop && length.Ticks > 0)
            {
                ticks %= length.Ticks;
                if (ticks < 0)
                {
                    ticks += length.Ticks;
                }
            }
            else
            {
                ticks = Math.Clamp(ticks, 0, Math.Max(0, length.Ticks));
            }
            return TimeSpan.FromTicks(ticks);
        }
    }
}
