/*
 * Shows how a struct behaves when passed by value and when passed by ref. Reset0 and Reset1 change
 * only their own copy, while Reset2 and Reset3 change the caller's variable.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Z.Test
{
    struct Test
    {
        public int value;

        public Test(int v)
        {
            value = v;
        }

        public void Reset()
        {
            value = 0;
        }
    }

    class Program
    {
        static void Reset0(Test t)
        {
            t = new Test(0);
        }

        static void Reset1(Test t)
        {
            t.Reset();
        }

        static void Reset2(ref Test t)
        {
            t = new Test(0);
        }

        static void Reset3(ref Test t)
        {
            t.Reset();
        }

#region Test Code

        public static event Action TestEvent;
        private Action _bb;

#endregion
        static void Main(string[] args)
        {
            var t = new Test(1);
            // t is passed by value, so Reset0 replaces only its copy, and this prints 1.
            Reset0(t);
            System.Console.WriteLine(t.value);
            var l = new List<Test>(4);
            for(int i = 0; i < 4; ++i)
            {
                l.Add(new Test(i+1));
                // The list indexer returns a copy of the struct, so Reset clears only that copy
                // and the next line prints i+1, giving 1 to 4.
                l[i].Reset();
                System.Console.WriteLine(l[i].value);
            }
        }
    }
}
