// Stand-in for the Firebase app core (a game's server, not rebuilt): the dependency check always
// answers Available. Also the run number the Firebase stand-ins use to follow Engine.Reset.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public sealed class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }

    /// <summary>What a failed Firebase call's task holds; the app shows its Message.</summary>
    internal sealed class FirebaseException : Exception
    {
        internal FirebaseException(string message) : base(message)
        {
        }
    }

    /// <summary>Already finished tasks: the callers' continuations run at the next frame.</summary>
    internal static class Done
    {
        internal static Task<T> Ok<T>(T result)
        {
            return Task.FromResult(result);
        }

        internal static Task Ok()
        {
            return Task.CompletedTask;
        }

        internal static Task<T> Fail<T>(string message)
        {
            return Task.FromException<T>(new FirebaseException(message));
        }

        internal static Task Fail(string message)
        {
            return Task.FromException(new FirebaseException(message));
        }
    }

    /// <summary>
    /// Which run of the player the stand-ins serve: a new number after Engine.Reset or when the
    /// data folder changes, so the stores reload their files
    /// and drop the old run's listeners.
    /// </summary>
    internal static class Run
    {
        static int resets = -1;
        static string folder;
        static int number;

        internal static int Current
        {
            get
            {
                if (resets != Engine.Resets || folder != Engine.DataPath)
                {
                    resets = Engine.Resets;
                    folder = Engine.DataPath;
                    number++;
                }
                return number;
            }
        }
    }
}

