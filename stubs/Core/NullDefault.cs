// Stand-in for the Welririx framework (the product's host, not to be had here): the values that mean
// "not set".
using System;

namespace Welririx.Core.Business
{
    public static class NullDefault
    {
        public const int IntDefault = int.MinValue;
        public const double DoubleDefault = double.MinValue;
        public const string StringDefault = "";
        public const bool BoolDefault = false;
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }
}
