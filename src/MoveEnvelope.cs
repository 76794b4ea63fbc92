/*
 * Carries one game move across a Unity networking message by pairing its type and number with a
 * JSON copy of the move. The sender builds it from a Move, and Serialize writes the type and move
 * number as packed unsigned integers followed by the JSON string. The receiver fills an empty
 * envelope through Deserialize and then calls GetMove, which uses the type to pick the concrete
 * Move subclass to rebuild from the JSON.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.Networking;

class MoveEnvelope : MessageBase
{
    public MoveType MoveType { get; private set; }
    public uint MoveNumber { get; private set; }
    /// <summary>
    /// JSON text of the concrete move object; it stays unset in an envelope made by the
    /// parameterless constructor until Deserialize fills it.
    /// </summary>
    string SerializedMove;

    public MoveEnvelope()
    {
        // None has no case in GetMove, so an envelope that is never deserialized logs an error and
        // yields null.
        MoveType = MoveType.None;
    }

    public MoveEnvelope(Move move, uint moveNumber)
    {
        MoveType = move.type;
        MoveNumber = moveNumber;
        // The JSON holds the subclass's own fields, while its class name is carried separately in
        // MoveType for GetMove to use.
        SerializedMove = JsonConvert.SerializeObject(move);
    }

    public Move GetMove()
    {
        switch (MoveType)
        {
            case MoveType.Bet:
                return JsonConvert.DeserializeObject<BetMove>(SerializedMove);
            case MoveType.Deal:
                return JsonConvert.DeserializeObject<DealMove>(SerializedMove);
            case MoveType.Double:
                return JsonConvert.DeserializeObject<DoubleMove>(SerializedMove);
            case MoveType.EndBets:
                return JsonConvert.DeserializeObject<EndBetsMove>(SerializedMove);
            case MoveType.EndRound:
                return JsonConvert.DeserializeObject<EndRoundMove>(SerializedMove);
            case MoveType.FlipCard:
                return JsonConvert.DeserializeObject<FlipCardMove>(SerializedMove);
            case MoveType.GameOver:
                return JsonConvert.DeserializeObject<GameOverMove>(SerializedMove);
            case MoveType.Hit:
                return JsonConvert.DeserializeObject<HitMove>(SerializedMove);
            case MoveType.Insurance:
                return JsonConvert.DeserializeObject<InsuranceMove>(SerializedMove);
            case MoveType.EndInsurance:
                return JsonConvert.DeserializeObject<EndInsuranceMove>(SerializedMove);
            case MoveType.Split:
                return JsonConvert.DeserializeObject<SplitMove>(SerializedMove);
            case MoveType.Stand:
                return JsonConvert.DeserializeObject<StandMove>(SerializedMove);
            default:
                Debug.LogErrorFormat("Unknown move type: {0}", MoveType);
                return null;
        }
    }

    /// <summary>
    /// Fields are read in exactly the order Serialize writes them: type, move number, then JSON.
    /// Changing the order on one side only would misread every message.
    /// </summary>
    public override void Deserialize(NetworkReader reader)
    {
        MoveType = (MoveType)reader.ReadPackedUInt32();
        MoveNumber = reader.ReadPackedUInt32();
        SerializedMove = reader.ReadString();
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)MoveType); // type as enum -> we don't need all 32 bits!
        writer.WritePackedUInt32(MoveNumber);
        writer.Write(SerializedMove);
    }
}
