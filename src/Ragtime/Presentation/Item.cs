/*
 * Pairs a raw source value with the display string that ProviderBase builds for it.
 */
using System;

namespace Ragtime.Presentation
{
    public struct Item
    {
        public Object Value;

        public String Presentation;

        public Item(Object value, String presentation)
        {
            Value = value;
            Presentation = presentation;
        }
    }
}
