// Stand-in for the Unity engine: UnityEngine.Handheld. There is no video player: the movie is printed.
using System;

namespace UnityEngine
{
    public class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Console.WriteLine("play movie: " + path);
            return true;
        }
    }
}
