/*
 * Keyboard-showing event with calls to start and stop listening.
 */
using System;

namespace GarviRo.Interfaces
{
    public interface IKeyboardNotifications
    {
        event EventHandler KeyboardShowing;
        void StartListening();
        void StopListening();
    }
}
