/*
 * Disposes any IDisposable it is given, doing nothing for null so callers need no check.
 */
using System;

namespace MessageLock.Utils {

    public class SafeDisposeClass {
        public SafeDisposeClass() {
        }

        public static void SafeDispose( IDisposable target ) {
            if (target != null) {
                target.Dispose();
            }
        }
    }
}
