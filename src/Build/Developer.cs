/*
 * Decides whether developer features apply: in debug builds, in the editor, or when the process
 * was started with an exact, case-sensitive "-dev" argument.
 */
using System.Linq;
using UnityEngine;

namespace Build
{
    public static class Developer {

        private static bool _hasFetchedCommandLine;
        private static bool _hasCommandLine;

        public static bool IsDeveloper
        {
            get { return Debug.isDebugBuild || Application.isEditor || HasCommandLine; }
        }

        private static bool HasCommandLine
        {
            get
            {
                // The argument list is scanned on the first call only, and the result is cached
                // for later calls.
                if (!_hasFetchedCommandLine)
                {
                    string[] arguments = System.Environment.GetCommandLineArgs();
                    _hasCommandLine = arguments.Any(arg => arg.Equals("-dev"));
                    _hasFetchedCommandLine = true;
                }

                return _hasCommandLine;
            }
        }
    }
}
