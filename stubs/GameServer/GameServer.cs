// Stand-in for the game's server, which is not rebuilt: it listens on a UNet port of this process, speaks the client's
// protocol (GameServerMessages, MoveEnvelope) and plays each table with the game's own GameBoard, DealerPlayer and
// ComputerPlayer; buy-ins and rewards go through the PlayFab stand-in. Each table stands for a server of its own: it
// shuts down (Log_Server_Shutdown with its ServerStats) once its game is over and its players have left.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class GameServer : MonoBehaviour
{
    class Seat
    {
        public NetworkConnection conn;
        public string playFabId, buyinId;
        public bool ready, rewarded;
        public int idleTurns;
        public ComputerPlayer computer;
    }

    class Table
    {
        public GameBoard board;
        public Seat[] seats;
        public DealerPlayer dealer;
        public ServerStats stats = new ServerStats();
        public float openedAt, turnStartedAt, pendingAt;
        public Move pending;
    }

    readonly List<Table> tables = new List<Table>();
    ServerSettingsData settings;
    TitleData titleData;
    ServerConfig config;

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public void Listen(int port)
    {
        settings = new ServerSettingsData { ServerHostPort = port, LogFilePath = Path.Combine(Application.persistentDataPath, "game-server.log") };
        titleData = TitleData.Parse(PlayFabServer.GetTitleData());
        config = TitleInternalData.Parse(PlayFabServer.GetTitleData()).serverConfig;
        // An earlier start in this process (a test's) ends its log here.
        ServerLogManager.Stop();
        ServerLogManager.Start(settings.LogFilePath);
        NetworkServer.Listen(port);
        NetworkServer.RegisterHandler(MsgType.Disconnect, OnDisconnect);
        NetworkServer.RegisterHandler(GameServerMsgTypes.Authenticate, OnAuthenticate);
        NetworkServer.RegisterHandler(GameServerMsgTypes.ReadyToStart, OnReady);
        NetworkServer.RegisterHandler(GameServerMsgTypes.ClientMove, OnClientMove);
        NetworkServer.RegisterHandler(GameServerMsgTypes.SendEmote, OnEmote);
        NetworkServer.RegisterHandler(GameServerMsgTypes.PlayerCancelMatchmaking, OnCancel);
        Debug.LogFormat("GameServer: listening on port {0}, game mode {1}, log {2}", port, settings.GameMode, settings.LogFilePath);
    }

    // A new player takes a free seat of a table that has not started (or of a new table); a player whose game goes on
    // takes their seat again.
    void OnAuthenticate(NetworkMessage netMsg)
    {
        var auth = netMsg.ReadMessage<AuthTicketMessage>();
        string name = PlayFabServer.CheckBuyin(auth.PlayFabId, auth.AuthTicket, auth.BuyInID);
        if (name == null)
        {
            Debug.LogWarningFormat("GameServer: {0} holds no buy-in {1}", auth.PlayFabId, auth.BuyInID);
            netMsg.conn.Disconnect();
            return;
        }
        Table table = tables.Find(t => t.board.state != GameBoardState.Finished && SeatOf(t, auth.PlayFabId) > 0);
        int index = table == null ? 0 : SeatOf(table, auth.PlayFabId);
        if (table != null)
        {
            table.stats.TotalReconnects++;
        }
        else
        {
            table = tables.Find(t => t.board.state == GameBoardState.Initialized && SeatOf(t, null) > 0) ?? Open();
            index = SeatOf(table, null);
            Player player = table.board.players[index];
            player.playFabID = table.seats[index].playFabId = auth.PlayFabId;
            player.playerName = name == "" ? PlayerNameGenerator.Generate() : name;
            player.playerType = PlayerType.Interactive;
            table.seats[index].buyinId = auth.BuyInID;
            table.stats.TotalConnections++;
        }
        table.seats[index].conn = netMsg.conn;
        table.seats[index].ready = false;
        Debug.LogFormat("GameServer: {0} authenticated with buy-in {1}, seat {2}", auth.PlayFabId, auth.BuyInID, index);
        netMsg.conn.Send(GameServerMsgTypes.OnAuthenticated, Info(table.board, index));
    }

    // The game starts when every seat is ready; a player who comes back to a game already started gets it at once.
    void OnReady(NetworkMessage netMsg)
    {
        Table table;
        int index;
        if (!Find(netMsg.conn, out table, out index)) return;
        table.seats[index].ready = true;
        if (table.board.state != GameBoardState.Initialized)
            netMsg.conn.Send(GameServerMsgTypes.GameStart, Info(table.board, index));
        else if (table.seats.Skip(1).All(s => s.ready))
            Begin(table);
    }

    // The seat on turn chose a move: the server makes it again from its own board and shoe.
    void OnClientMove(NetworkMessage netMsg)
    {
        Move move = netMsg.ReadMessage<MoveEnvelope>().GetMove();
        Table table;
        int index;
        if (move == null || !Find(netMsg.conn, out table, out index)) return;
        GameBoard board = table.board;
        Move made = table.pending == null && board.currentPlayerId == index ? Remake(board, move) : null;
        if (made == null)
        {
            Debug.LogWarningFormat("GameServer: refused {0} from seat {1}, seat {2} is on turn in {3}", move.type, index, board.currentPlayerId, board.state);
            return;
        }
        made.isDefaultMove = move.isDefaultMove;
        board.ApplyMove(made);
    }

    static Move Remake(GameBoard board, Move move)
    {
        switch (move.type)
        {
            case MoveType.Bet:
                int amount = ((BetMove)move).amount;
                return board.CanBetAmount(amount) ? board.GetBetMove(amount) : null;
            case MoveType.Insurance:
                return board.GetInsuranceMove(((InsuranceMove)move).amount > 0 ? board.insuranceCost : 0);
            case MoveType.Hit:
                return board.GetHitMove();
            case MoveType.Stand:
                return board.GetStandMove();
            case MoveType.Double:
                return board.state == GameBoardState.Play && board.CanDouble() ? board.GetDoubleMove() : null;
            case MoveType.Split:
                return board.GetSplitMove();
        }
        return null;
    }

    void OnEmote(NetworkMessage netMsg)
    {
        Table table;
        int index;
        if (!Find(netMsg.conn, out table, out index)) return;
        var emote = netMsg.ReadMessage<EmoteMessage>();
        emote.playerID = index;
        SendToSeats(table, GameServerMsgTypes.ShowEmote, emote);
    }

    // Before the start a player may leave the table: the seat is free again and the connection closed.
    void OnCancel(NetworkMessage netMsg)
    {
        Table table;
        int index;
        if (!Find(netMsg.conn, out table, out index) || table.board.state != GameBoardState.Initialized) return;
        Player player = table.board.players[index];
        player.playFabID = null;
        player.playerType = PlayerType.AI;
        table.seats[index] = new Seat();
        netMsg.conn.Disconnect();
        Debug.LogFormat("GameServer: seat {0} left before the start", index);
    }

    // A dropped player keeps the seat, played by default moves, for a rejoin.
    void OnDisconnect(NetworkMessage netMsg)
    {
        Table table;
        int index;
        if (!Find(netMsg.conn, out table, out index)) return;
        table.seats[index].conn = null;
        table.stats.TotalDisconnects++;
        if (table.board.state != GameBoardState.Finished) table.stats.UnexpectedDisconnects++;
        Debug.LogFormat("GameServer: seat {0} disconnected", index);
    }

    void Update()
    {
        foreach (Table table in tables.ToArray())
        {
            Play(table);
        }
    }

    // The dealer and the computer players move after their delay, as in the practice game; a player's turn runs out
    // after the game mode's timeout, and the board makes the default move.
    void Play(Table table)
    {
        GameBoard board = table.board;
        if (board.state == GameBoardState.Initialized)
        {
            if (table.seats.All(s => s.playFabId == null)) Shutdown(table);
            else if (Time.time - table.openedAt >= config.maxMatchmakingTime) Begin(table);
        }
        else if (board.state == GameBoardState.Finished)
        {
            if (table.seats.All(s => s.conn == null)) Shutdown(table);
        }
        else if (table.pending != null)
        {
            if (Time.time < table.pendingAt) return;
            Move move = table.pending;
            table.pending = null;
            board.ApplyMove(move);
        }
        else if (board.isDealerTurn || table.seats[board.currentPlayerId].computer != null)
        {
            table.pending = board.isDealerTurn ? table.dealer.GetMove(board) : table.seats[board.currentPlayerId].computer.GetMove(board);
            table.pendingAt = Time.time + table.pending.delay;
        }
        else if (Time.time - table.turnStartedAt > board.config.timeout)
        {
            board.ApplyDefaultMove();
        }
    }

    Table Open()
    {
        var table = new Table { board = new GameBoard(Array.Find(titleData.gameModes, m => m.id == settings.GameMode)), openedAt = Time.time };
        table.dealer = DealerPlayer.PlayerForBoard(table.board);
        table.seats = table.board.players.Select(p => new Seat()).ToArray();
        table.board.OnMoveApplied += move => Applied(table, move);
        tables.Add(table);
        return table;
    }

    // Computer players take the empty seats; the ready seats hear of the start, then the board begins.
    void Begin(Table table)
    {
        GameBoard board = table.board;
        for (int i = 1; i < board.players.Length; i++)
        {
            if (table.seats[i].playFabId != null) continue;
            table.seats[i].computer = ComputerPlayer.PlayerForBoard(board);
            board.players[i].playerName = PlayerNameGenerator.Generate();
        }
        Debug.LogFormat("GameServer: game starts with {0} players", table.seats.Count(s => s.playFabId != null));
        table.stats.GameStarted = true;
        for (int i = 1; i < board.players.Length; i++)
        {
            if (table.seats[i].conn != null && table.seats[i].ready) table.seats[i].conn.Send(GameServerMsgTypes.GameStart, Info(board, i));
        }
        board.Begin();
        table.turnStartedAt = Time.time;
    }

    // Each applied move goes to the seats; then come its outcomes: an idle seat's kick, eliminations and the game's end.
    void Applied(Table table, Move move)
    {
        GameBoard board = table.board;
        Debug.LogFormat("GameServer: move {0}", move);
        table.turnStartedAt = Time.time;
        SendToSeats(table, GameServerMsgTypes.ServerMove, new MoveEnvelope(move, (uint)board.previousMoves.Count - 1));
        Seat seat = table.seats[move.playerId];
        if (seat.playFabId != null && !seat.rewarded)
        {
            seat.idleTurns = move.isDefaultMove ? seat.idleTurns + 1 : 0;
            if (seat.idleTurns >= config.maxIdleTurns) Kick(table, move.playerId);
        }
        int[] eliminated = move is EndRoundMove ? ((EndRoundMove)move).eliminatedPlayerIds : move is EndInsuranceMove ? ((EndInsuranceMove)move).eliminatedPlayerIds : null;
        foreach (int id in eliminated ?? new int[0])
        {
            Reward(table, id);
        }
        if (board.state != GameBoardState.Finished) return;
        table.stats.GameCompleted = true;
        for (int i = 1; i < table.seats.Length; i++)
        {
            Reward(table, i);
        }
    }

    // The idle player is out, as the client marks a player it hears is out (ClientMediator), then told and dropped.
    void Kick(Table table, int index)
    {
        Player player = table.board.players[index];
        player.rank = table.board.ActivePlayerCount - 1;
        player.playerState = PlayerState.Eliminated;
        SendToSeats(table, GameServerMsgTypes.PlayerEliminated, new IntegerMessage { value = index });
        Reward(table, index);
        NetworkConnection conn = table.seats[index].conn;
        if (conn == null) return;
        Debug.LogFormat("GameServer: seat {0} kicked for idling", index);
        conn.Send(GameServerMsgTypes.Kicked, new StringMessage { value = "STRING_NETWORK_KICKED_IDLE" });
        conn.Disconnect();
        table.seats[index].conn = null;
    }

    // A player's place pays the buy-in's reward for it, granted here.
    void Reward(Table table, int index)
    {
        Seat seat = table.seats[index];
        if (seat.playFabId == null || seat.rewarded) return;
        seat.rewarded = true;
        string reward = string.Format("reward.{0}.{1}", seat.buyinId, table.board.players[index].rank);
        try
        {
            PlayFabServer.GrantReward(seat.playFabId, seat.buyinId, reward);
            Debug.LogFormat("GameServer: seat {0} granted {1}", index, reward);
        }
        catch (Exception e)
        {
            table.stats.TotalPlayfabErrors++;
            Debug.LogErrorFormat("GameServer: granting {0} failed: {1}", reward, e.Message);
        }
        if (seat.conn != null) seat.conn.Send(GameServerMsgTypes.Rewarded, new StringMessage { value = reward });
    }

    void Shutdown(Table table)
    {
        tables.Remove(table);
        Debug.LogFormat("GameServer: table shuts down, game completed {0}", table.stats.GameCompleted);
        InstrumentationManager.Log_Server_Shutdown(Time.time - table.openedAt, table.stats);
    }

    void SendToSeats(Table table, short msgType, MessageBase msg)
    {
        foreach (Seat seat in table.seats)
        {
            if (seat.conn != null && seat.ready) seat.conn.Send(msgType, msg);
        }
    }

    static GameBoardInfoMessage Info(GameBoard board, int playerIndex)
    {
        return new GameBoardInfoMessage { playerIndex = playerIndex, moveCounter = (uint)board.previousMoves.Count, serializedBoard = JsonConvert.SerializeObject(board) };
    }

    // The first seat (after the dealer's) held by the player, or 0.
    static int SeatOf(Table table, string playFabId)
    {
        for (int i = 1; i < table.seats.Length; i++)
        {
            if (table.seats[i].playFabId == playFabId && table.board.players[i].playerState != PlayerState.Eliminated) return i;
        }
        return 0;
    }

    bool Find(NetworkConnection conn, out Table table, out int index)
    {
        foreach (Table t in tables)
        {
            for (index = 1; index < t.seats.Length; index++)
            {
                if (t.seats[index].conn != conn) continue;
                table = t;
                return true;
            }
        }
        table = null;
        index = 0;
        return false;
    }
}
