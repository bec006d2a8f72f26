// Stand-in for the back end's database functions (a game's server, not rebuilt): what the server
// answers when the app writes a request the app then waits for (share and sell codes, the users
// near a position), and the index of the usernames taken that it keeps.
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
                if (path.Length == 2 && path[0] == "nearbyUsers")
                    AnswerNearby(path[1]);
                // usersPublic/{uid}/username: usernames/{name} = uid, the names taken.
                if (path.Length >= 2 && path[0] == "usersPublic" && (path.Length == 2 || path[2] == "username")
                    && Tree.ReadAt(new[] { "usersPublic", path[1], "username" }) is JValue name && name.Type == JTokenType.String)
                    Tree.Write(new[] { "usernames", (string)name }, path[1]);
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

        /// <summary>nearbyUsers/{uid} = {latitude, longitude, radius}: the other users whose
        /// usersPrivate lastLocation lies within radius km, nearest first, as {uid: km}.</summary>
        static void AnswerNearby(string uid)
        {
            JToken ask = Tree.ReadAt(new[] { "nearbyUsers", uid });
            JObject users = Tree.ReadAt(new[] { "usersPrivate" }) as JObject;
            if (ask == null || users == null)
                return;
            double latitude = (double)ask["latitude"], longitude = (double)ask["longitude"], radius = (double)ask["radius"];
            JObject results = new JObject();
            foreach (var near in users.Properties()
                .Where(u => u.Name != uid && u.Value["lastLocation"] is JObject)
                .Select(u => new { u.Name, km = Kilometres(latitude, longitude, (double)u.Value["lastLocation"]["latitude"], (double)u.Value["lastLocation"]["longitude"]) })
                .Where(u => u.km <= radius)
                .OrderBy(u => u.km))
                results[near.Name] = Math.Round(near.km, 3);
            Tree.Write(new[] { "nearbyUsers", uid, "results" }, results);
        }

        /// <summary>The great-circle distance (haversine, earth radius 6371 km).</summary>
        static double Kilometres(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static string NewCode()
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            return new string(Enumerable.Range(0, 12).Select(i => letters[random.Next(letters.Length)]).ToArray());
        }
    }
}
