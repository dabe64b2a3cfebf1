/*
 * An Exception subclass with no members of its own; its message and inner-exception constructors
 * pass to the base.
 */
using System;

namespace TALLENEX.Shared.Graphics3D {

   public class OpenGLException : Exception {
      public OpenGLException() {
      }

      public OpenGLException( string message ) : base(message) {
      }

      public OpenGLException( string message, Exception inner ) : base(message, inner) {
      }
   }
}
