/*
 * Picks a greeting line to open with, choosing at random among five fixed phrasings for the part
 * of the day given by the local clock's hour.
 */
using System;
using System.Collections.Generic;

namespace GalraTia.Helpers
{
    public static class GreetingHelper
    {
        /// <summary>
        /// One instance is shared by every call rather than a new one being created per call.
        /// </summary>
        private static readonly Random _random = new Random();

        public static string GetRandomGreeting()
        {
            // The local hour runs 0–23: 0–11 gives morning lines, 12–16 afternoon lines and 17–23
            // evening lines, so 16:59 (hour 16) gives an afternoon line and 17:00 gives an evening
            // one.
            int hour = DateTime.Now.Hour;

            List<string> greetings;

            if (hour < 12)
            {
                greetings = new List<string>
                {
                    "Good morning. How can I assist you today?",
                    "Welcome. I’m here to support your tasks this morning.",
                    "Good morning. Let’s get started on what you need.",
                    "Hi, and welcome. Please let me know how I can help.",
                    "Good morning. Ready when you are."
                };
            }
            else if (hour < 17)
            {
                greetings = new List<string>
                {
                    "Good afternoon. How may I help you?",
                    "Hope you're having a productive day. How can I support you?",
                    "Good afternoon. Let me know if there's anything I can assist with.",
                    "Welcome back. I’m here to help with your next steps.",
                    "Hello. Let me know how I can be of assistance."
                };
            }
            else
            {
                greetings = new List<string>
                {
                    "Good evening. How can I assist you at this hour?",
                    "Welcome. I'm available to help whenever you're ready.",
                    "Good evening. Let’s make progress together.",
                    "Hello. Feel free to share how I can support you.",
                    "Evening. Ready to assist with your next request."
                };
            }

            // Next(Count) returns 0 to Count−1, here 0–4, so every index is valid and each of the
            // five lines can be picked.
            return greetings[_random.Next(greetings.Count)];
        }
    }
}
