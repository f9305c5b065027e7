// Stand-in for TORVONO's FlurryAnalytics plug-in class: nothing is sent, each event is printed.
using System;

namespace TORVONO
{
    public class FlurryAnalytics : SingletonCrossSceneAutoCreate<FlurryAnalytics>
    {
        public void LogEvent(string eventName)
        {
            Console.WriteLine("analytics: " + eventName);
        }
    }
}
