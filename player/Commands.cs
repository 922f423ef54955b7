using System;
using System.Globalization;
using System.Linq;
using QuameVio.Lannodex;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The commands that play the outside world: the OS opening a link, a dialog opened with the
    /// set-up call of its future caller, a friend's request, the challenge server.
    /// </summary>
    public static class Commands
    {
        public static string Execute(string[] words, string rest)
        {
            switch (words[0])
            {
                case "deeplink":
                    bool done = false;
                    Sony.Deeplinks.savedDeeplink = rest;
                    Sony.Deeplinks.ProcessSavedDeeplink(() => done = true);
                    EngineHost.Frame();
                    return done ? "deeplink done\n" : "deeplink waiting\n";
                case "friend":
                    Facebook.Unity.FacebookGraph.AddFriendRequest(words.ElementAtOrDefault(1), words.ElementAtOrDefault(2), words.ElementAtOrDefault(3), "Here is a heart");
                    return string.Empty;
                case "challenge":
                    return Challenge(words);
                case "open":
                    return Open(words);
                default:
                    return "unknown command: " + words[0] + "\n";
            }
        }

        static string Challenge(string[] words)
        {
            switch (words[1])
            {
                case "end":
                    GameServer.ChallengeServer.End();
                    break;
                case "offline":
                    GameServer.ChallengeServer.Offline = true;
                    break;
                case "online":
                    GameServer.ChallengeServer.Offline = false;
                    break;
                default:
                    GameServer.ChallengeServer.Start(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
            }
            return string.Empty;
        }

        static string Open(string[] words)
        {
            return "cannot open " + words[1] + "\n";
        }
    }
}
