/*
 * Build tag: current is a const copied from the private demo constant, so any assembly reading it
 * bakes in the value at compile time.
 */
using UnityEngine;

namespace Z
{
    public struct Version
    {
        public const string current = demo;

        //这些是分支名，方便merge
        private const string demo = "demo0";
        private const string alpha = "alpha";
        private const string beta = "beta";
        private const string release = "release";
    }
}
