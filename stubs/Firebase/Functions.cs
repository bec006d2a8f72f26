// Stand-in for the back end's database functions (a game's server, not rebuilt): what the server
// answers when the app writes a request the app then waits for.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    internal static class Functions
    {
        static readonly Random random = new Random();

        /// <summary>Runs after each write, with the paths written.</summary>
        internal static void AfterWrite(IList<KeyValuePair<string[], JToken>> writes)
        {
            foreach (string[] path in writes.Where(w => w.Value != null && w.Value.Type != JTokenType.Null).Select(w => w.Key).ToList())
            {
                // shareQrcode/{uid}/ask: an access code for a day, a week and a month.
                if (path.Length == 3 && path[0] == "shareQrcode" && path[2] == "ask")
                {
                    Tree.Write(new[]
                    {
                        new KeyValuePair<string[], JToken>(new[] { "shareQrcode", path[1], "ask" }, null),
                        new KeyValuePair<string[], JToken>(new[] { "shareQrcode", path[1], "response" }, new JObject
                        {
                            ["qrCodeDay"] = NewCode(),
                            ["qrCodeWeek"] = NewCode(),
                            ["qrCodeMonth"] = NewCode()
                        })
                    });
                }
                // sellQrcode/{uid}/ask: the code that hands the blaster over.
                if (path.Length == 3 && path[0] == "sellQrcode" && path[2] == "ask")
                {
                    Tree.Write(new[]
                    {
                        new KeyValuePair<string[], JToken>(new[] { "sellQrcode", path[1], "ask" }, null),
                        new KeyValuePair<string[], JToken>(new[] { "sellQrcode", path[1], "qrcode" }, NewCode())
                    });
                }
            }
        }

        static string NewCode()
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            return new string(Enumerable.Range(0, 12).Select(i => letters[random.Next(letters.Length)]).ToArray());
        }
    }
}
