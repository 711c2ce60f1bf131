// Stands in for the PaperPlaneTools rate box plug-in (the phone's rating dialog, not rebuilt): prints
// that it asks for a rating.
using System;

namespace PaperPlaneTools
{
    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();

        public void Show(bool force) => Console.WriteLine("[RateBox] asks for a rating");
    }
}
