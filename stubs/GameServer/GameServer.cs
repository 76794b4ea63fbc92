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
    class Table
    {
        public GameBoard board;
        public Seat[] seats;
        public DealerPlayer dealer;
        public ServerStats stats = new ServerStats();
        public float openedAt, turnStartedAt, pendingAt;
        public Move pending;
    }

    // A seat of the board (its index); a player's while playFabId is set, else a computer player's from the start.
    class Seat
    {
        public Table table;
        public int index;
        public NetworkConnection conn;
        public string playFabId, buyinId;
        public bool ready, rewarded;
        public int idleTurns;
        public ComputerPlayer computer;

        public Player player { get { return table.board.players[index]; } }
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

    // A player whose game goes on takes their seat again; a new player takes a free seat of a table that has not
    // started, or of a new table.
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
        Seat seat = tables.Where(t => t.board.state != GameBoardState.Finished).Select(t => SeatOf(t, auth.PlayFabId)).FirstOrDefault(s => s != null);
        if (seat != null)
        {
            seat.table.stats.TotalReconnects++;
        }
        else if (!PlayFabServer.RedeemMatchmakerTicket(auth.AuthTicket))
        {
            Debug.LogWarningFormat("GameServer: {0} has no game to rejoin", auth.PlayFabId);
            netMsg.conn.Disconnect();
            return;
        }
        else
        {
            seat = tables.Where(t => t.board.state == GameBoardState.Initialized).Select(t => SeatOf(t, null)).FirstOrDefault(s => s != null) ?? SeatOf(Open(), null);
            seat.player.playFabID = seat.playFabId = auth.PlayFabId;
            seat.player.playerName = name == "" ? PlayerNameGenerator.Generate() : name;
            seat.player.playerType = PlayerType.Interactive;
            seat.buyinId = auth.BuyInID;
            seat.table.stats.TotalConnections++;
        }
        seat.conn = netMsg.conn;
        seat.ready = false;
        Debug.LogFormat("GameServer: {0} authenticated with buy-in {1}, seat {2}", auth.PlayFabId, auth.BuyInID, seat.index);
        netMsg.conn.Send(GameServerMsgTypes.OnAuthenticated, Info(seat));
    }

    // The game starts when every seat is ready; a player who comes back to a game already started gets it at once.
    void OnReady(NetworkMessage netMsg)
    {
        Seat seat = SeatOf(netMsg.conn);
        if (seat == null) return;
        seat.ready = true;
        if (seat.table.board.state != GameBoardState.Initialized) netMsg.conn.Send(GameServerMsgTypes.GameStart, Info(seat));
        else if (seat.table.seats.Skip(1).All(s => s.ready)) Begin(seat.table);
    }

    // The seat on turn chose a move: the server makes it again from its own board and shoe.
    void OnClientMove(NetworkMessage netMsg)
    {
        Move move = netMsg.ReadMessage<MoveEnvelope>().GetMove();
        Seat seat = SeatOf(netMsg.conn);
        if (move == null || seat == null) return;
        GameBoard board = seat.table.board;
        Move made = seat.table.pending == null && board.currentPlayerId == seat.index ? Remake(board, move) : null;
        if (made == null)
        {
            Debug.LogWarningFormat("GameServer: refused {0} from seat {1}, seat {2} is on turn in {3}", move.type, seat.index, board.currentPlayerId, board.state);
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
        Seat seat = SeatOf(netMsg.conn);
        if (seat == null) return;
        var emote = netMsg.ReadMessage<EmoteMessage>();
        emote.playerID = seat.index;
        SendToSeats(seat.table, GameServerMsgTypes.ShowEmote, emote);
    }

    // Before the start a player may leave the table: the seat is free again and the connection closed.
    void OnCancel(NetworkMessage netMsg)
    {
        Seat seat = SeatOf(netMsg.conn);
        if (seat == null || seat.table.board.state != GameBoardState.Initialized) return;
        seat.player.playFabID = seat.playFabId = null;
        seat.player.playerType = PlayerType.AI;
        seat.conn = null;
        seat.ready = false;
        netMsg.conn.Disconnect();
        Debug.LogFormat("GameServer: seat {0} left before the start", seat.index);
    }

    // A dropped player keeps the seat, played by default moves, for a rejoin.
    void OnDisconnect(NetworkMessage netMsg)
    {
        Seat seat = SeatOf(netMsg.conn);
        if (seat == null) return;
        seat.conn = null;
        seat.table.stats.TotalDisconnects++;
        if (seat.table.board.state != GameBoardState.Finished) seat.table.stats.UnexpectedDisconnects++;
        Debug.LogFormat("GameServer: seat {0} disconnected", seat.index);
    }

    void Update()
    {
        foreach (Table table in tables.ToArray()) Play(table);
    }

    // The dealer and the computer players move after their delay, as in the practice game; a player's turn runs out
    // after the game mode's timeout, and the board makes the default move.
    void Play(Table table)
    {
        GameBoard board = table.board;
        Seat seat = table.seats[board.currentPlayerId];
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
        else if (board.isDealerTurn || seat.computer != null)
        {
            table.pending = board.isDealerTurn ? table.dealer.GetMove(board) : seat.computer.GetMove(board);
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
        table.seats = table.board.players.Select(p => new Seat { table = table, index = p.playerId }).ToArray();
        table.board.OnMoveApplied += move => Applied(table, move);
        tables.Add(table);
        return table;
    }

    // Computer players take the empty seats; the ready seats hear of the start, then the board begins.
    void Begin(Table table)
    {
        foreach (Seat seat in table.seats.Skip(1).Where(s => s.playFabId == null))
        {
            seat.computer = ComputerPlayer.PlayerForBoard(table.board);
            seat.player.playerName = PlayerNameGenerator.Generate();
        }
        Debug.LogFormat("GameServer: game starts with {0} players", table.seats.Count(s => s.playFabId != null));
        table.stats.GameStarted = true;
        foreach (Seat seat in table.seats.Where(s => s.conn != null && s.ready)) seat.conn.Send(GameServerMsgTypes.GameStart, Info(seat));
        table.board.Begin();
        table.turnStartedAt = Time.time;
    }

    // Each applied move goes to the seats; then come its outcomes: an idle seat's kick, eliminations and the game's end.
    void Applied(Table table, Move move)
    {
        Debug.LogFormat("GameServer: move {0}", move);
        table.turnStartedAt = Time.time;
        SendToSeats(table, GameServerMsgTypes.ServerMove, new MoveEnvelope(move, (uint)table.board.previousMoves.Count - 1));
        Seat seat = table.seats[move.playerId];
        if (seat.playFabId != null && !seat.rewarded)
        {
            seat.idleTurns = move.isDefaultMove ? seat.idleTurns + 1 : 0;
            if (seat.idleTurns >= config.maxIdleTurns) Kick(seat);
        }
        int[] eliminated = move is EndRoundMove ? ((EndRoundMove)move).eliminatedPlayerIds : move is EndInsuranceMove ? ((EndInsuranceMove)move).eliminatedPlayerIds : null;
        foreach (int id in eliminated ?? new int[0]) Reward(table.seats[id]);
        if (table.board.state != GameBoardState.Finished) return;
        table.stats.GameCompleted = true;
        foreach (Seat s in table.seats) Reward(s);
    }

    // The idle player is out, as the client marks a player it hears is out (ClientMediator), then told and dropped.
    void Kick(Seat seat)
    {
        seat.player.rank = seat.table.board.ActivePlayerCount - 1;
        seat.player.playerState = PlayerState.Eliminated;
        SendToSeats(seat.table, GameServerMsgTypes.PlayerEliminated, new IntegerMessage { value = seat.index });
        Reward(seat);
        if (seat.conn == null) return;
        Debug.LogFormat("GameServer: seat {0} kicked for idling", seat.index);
        seat.conn.Send(GameServerMsgTypes.Kicked, new StringMessage { value = "STRING_NETWORK_KICKED_IDLE" });
        seat.conn.Disconnect();
        seat.conn = null;
    }

    // A player's place pays the buy-in's reward for it, granted here.
    void Reward(Seat seat)
    {
        if (seat.playFabId == null || seat.rewarded) return;
        seat.rewarded = true;
        string reward = string.Format("reward.{0}.{1}", seat.buyinId, seat.player.rank);
        try
        {
            PlayFabServer.GrantReward(seat.playFabId, seat.buyinId, reward);
            Debug.LogFormat("GameServer: seat {0} granted {1}", seat.index, reward);
        }
        catch (Exception e)
        {
            seat.table.stats.TotalPlayfabErrors++;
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

    static void SendToSeats(Table table, short msgType, MessageBase msg)
    {
        foreach (Seat seat in table.seats.Where(s => s.conn != null && s.ready)) seat.conn.Send(msgType, msg);
    }

    static GameBoardInfoMessage Info(Seat seat)
    {
        GameBoard board = seat.table.board;
        return new GameBoardInfoMessage { playerIndex = seat.index, moveCounter = (uint)board.previousMoves.Count, serializedBoard = JsonConvert.SerializeObject(board) };
    }

    // The seat of the table held by the player (a free one for null) who is still in the game.
    static Seat SeatOf(Table table, string playFabId)
    {
        return table.seats.Skip(1).FirstOrDefault(s => s.playFabId == playFabId && s.player.playerState != PlayerState.Eliminated);
    }

    Seat SeatOf(NetworkConnection conn)
    {
        return tables.SelectMany(t => t.seats).FirstOrDefault(s => s.conn == conn);
    }
}
