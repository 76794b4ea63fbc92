// Stand-in for the calls PlayFab's server API answers a game server (made with the title's secret key): they act on
// the player named, not on the signed-in one.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        static readonly HashSet<string> s_matchmakerTickets = new HashSet<string>();

        static string MatchmakerTicket(string playFabId)
        {
            string ticket = playFabId + "-" + NewId();
            s_matchmakerTickets.Add(ticket);
            return ticket;
        }

        // A matchmaker's ticket is good for one new match.
        public static bool RedeemMatchmakerTicket(string ticket)
        {
            return s_matchmakerTickets.Remove(ticket);
        }

        public static Dictionary<string, string> GetTitleData()
        {
            if (s_state == null) Load();
            return s_titleData;
        }

        // The ticket was issued to the player (the stand-in's matchmaker and session tickets begin with the player's
        // id) and the player holds the buy-in: answers the player's display name ("" when none is set), or null.
        public static string CheckBuyin(string playFabId, string ticket, string buyinId)
        {
            if (s_state == null) Load();
            Account a;
            if (ticket == null || !ticket.StartsWith(playFabId + "-") || !s_state.Accounts.TryGetValue(playFabId, out a)
                || !a.Inventory.Exists(i => i.ItemId == buyinId && i.ItemClass == "Buyin"))
                return null;
            return a.DisplayName ?? "";
        }

        // A played game: the reward item (with its bundle) is granted and the buy-in used up, so cancelBuyins no
        // longer refunds it.
        public static void GrantReward(string playFabId, string buyinId, string rewardId)
        {
            Account a = s_state.Accounts[playFabId];
            Grant(a, "Buyins", rewardId);
            a.Inventory.Remove(a.Inventory.Find(i => i.ItemId == buyinId && i.ItemClass == "Buyin"));
            File.WriteAllText(s_path, JsonConvert.SerializeObject(s_state));
        }
    }
}
