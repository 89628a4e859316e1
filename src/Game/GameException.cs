/*
 * Game-specific exception that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace Game {
    public class GameException : Exception {
        public GameException(string message)
            : base(message) {
        }

        public GameException(string message, Exception inner)
            : base(message, inner) {
        }
    }
}
