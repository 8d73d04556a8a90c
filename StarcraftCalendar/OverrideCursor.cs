/*
 * Nested using blocks push cursors onto one static stack shared by all instances. Disposing pops
 * the top and restores the cursor beneath it, or null, the default, once the stack is empty.
 * Instances must be disposed in reverse order of creation, because Pop removes the top whichever
 * instance is disposed.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;

namespace StarcraftCalendar {
    /*
     * A simple class to quickly apply the wait cursor when clicking a multi-second
     * operation and changes it back to the default cursor when done, all within
     * the body of a using statement
     */
    public class OverrideCursor : IDisposable {

        private static Stack<Cursor> s_Stack = new Stack<Cursor>();

        public OverrideCursor(Cursor changeToCursor) {
            s_Stack.Push(changeToCursor);

            if(Mouse.OverrideCursor != changeToCursor)
                Mouse.OverrideCursor = changeToCursor;
        }

        public void Dispose() {
            s_Stack.Pop();

            Cursor restoreTo = s_Stack.Count > 0 ? s_Stack.Peek() : null;

            if(restoreTo != Mouse.OverrideCursor)
                Mouse.OverrideCursor = restoreTo;
        }
    }
}
