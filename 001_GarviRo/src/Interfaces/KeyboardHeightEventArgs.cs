/*
 * Event payload carrying one double, Height, set once in the constructor.
 */
using System;

namespace GarviRo.Interfaces
{
    public class KeyboardHeightEventArgs : EventArgs
    {
        private double _height;

        public KeyboardHeightEventArgs(double height)
        {
            this._height = height;
        }

        public double Height
        {
            get { return _height; }
        }
    }
}
