/*
 * Binary JSON tags numbered from 1: array, class, and five kinds of value.
 */
using System;


namespace UTNotifications {
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }
}
