/*
 * Bit-flag enums for which key sets give direction input and which directions are held; the
 * combined values are unions of single bits.
 */
using System;

namespace MiGMadness.Common
{
    [Flags]
    public enum DirectionKeysMapping
    {
        None = 0x00,

        WSADKeys = 0x01,
        CursorKeys = 0x02,
        NumPad = 0x04,

        CursorAndWSADKeys = WSADKeys | CursorKeys
    }

    [Flags]
    public enum DirectionKeysState
    {
        None = 0x00,

        Left = 0x01,// 0001,
        Down = 0x02,// 0010,
        Right = 0x04,//0100,
        Up = 0x08,//1000,

        /// <summary>
        /// Diagonals combine bits, e.g. UpRight is 0x08 | 0x04 = 0x0C.
        /// </summary>
        UpRight = Up | Right,
        DownRight = Down | Right,
        DownLeft = Down | Left,
        UpLeft = Up | Left
    }
}
