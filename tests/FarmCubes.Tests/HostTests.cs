/*
 * Runs the host's Main on scripted standard input, "frames 120" then "quit", and checks that it
 * returns 0 after exactly 120 frames, read from Time.frameCount at each tween update.
 */
using System;
using System.IO;
using FarmCubesHost;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class HostTests
    {
        [Fact]
        public void The_host_runs_the_startup_scene_for_the_frames_asked_and_exits_0()
        {
            Engine.Fresh();
            int frames = -1;
            TextReader stdin = Console.In;
            Console.SetIn(new StringReader("frames 120\nquit\n"));
            HeadlessPlayer.TweenUpdate += CountFrame;
            try
            {
                Assert.Equal(0, Program.Main(new string[0]));
            }
            finally
            {
                // Unhooked and stdin restored in finally, so a failing Main leaves neither to
                // later tests.
                HeadlessPlayer.TweenUpdate -= CountFrame;
                Console.SetIn(stdin);
            }
            Assert.Equal(120, frames);

            void CountFrame() { frames = Time.frameCount; }
        }
    }
}
