/*
 * Attribute carrying a fixed string, used here to attach category ids to enum members.
 */
using System;

namespace ElteTo.Optimizely.Attributes.Enums
{
    public class StringValue : Attribute
    {
        private readonly string _value;

        public StringValue(string value)
        {
            _value = value;
        }
        public string Value => _value;
    }
}
