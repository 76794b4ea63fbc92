/*
 * Models a single playing card as serializable data: rank 1 to 13, suit, face state, owner and a
 * string id. The constructors, the Identifier property and the comparers work together. The string
 * constructor parses the same short form that Identifier produces. The comparers order cards for
 * sorting, while Equals and GetHashCode treat any two cards with the same rank and suit as equal,
 * whatever their ids.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using Newtonsoft.Json;

public enum CardState {
	FaceUp,
	FaceDown,
}

public enum CardSuit {
	Clubs,
	Diamonds,
	Hearts,
	Spades,
}

public enum CardSuitColor {
	None,
	Red,
	Black,
}

[DebuggerDisplay("Rank = {rank}, Suit = {suit}")]
[JsonObject(MemberSerialization.OptIn, MemberSerialization = MemberSerialization.OptIn)] 
public class Card {
	/// <summary>
	/// Static and shared by every card, so ids are unique only within one run; it is a long, so
	/// incrementing past Int32.MaxValue cannot overflow.
	/// </summary>
	public static long lastId = 0;
  /// <summary>
  /// Set from NewId by every constructor except the copy constructor, which keeps the source's id
  /// so a copy stays matched to its original in CardCollection.Contains and Remove.
  /// </summary>
  [JsonProperty]
	public string id;
  [JsonProperty]
  public CardState state;
  /// <summary>
  /// Ace is 1 and Jack, Queen and King are 11, 12 and 13.
  /// </summary>
  [JsonProperty]
	public int rank;
  [JsonProperty]
	public CardSuit suit;
  [JsonProperty]
	public bool pickedUp;
	[JsonProperty]
	public int playerId = -1;

	/// <summary>
	/// New cards start face down.
	/// </summary>
	public Card() {
		state = CardState.FaceDown;
		id = NewId();
	}

	public Card(Card copy) {
		state = copy.state;
		id = copy.id;
		rank = copy.rank;
		suit = copy.suit;
		playerId = copy.playerId;
	}

	public Card(int cardRank, CardSuit cardSuit) : this() {
		rank = cardRank;
		suit = cardSuit;
	}

	/// <summary>
	/// Takes the last character as the suit and the rest as the rank, so "QH" gives 12 of Hearts
	/// and "10D" gives 10 of Diamonds. Any suit letter other than D, C or H becomes Spades, and a
	/// rank that is neither a face letter nor a number makes Int32.Parse throw.
	/// </summary>
	public Card(string cardString) : this() {
		var suitChar = cardString[cardString.Length-1];
		var valString = cardString.Substring(0, cardString.Length-1);
		if (suitChar == 'D') {
			suit = CardSuit.Diamonds;
		} else if (suitChar == 'C') {
			suit = CardSuit.Clubs;
		} else if (suitChar == 'H') {
			suit = CardSuit.Hearts;
		} else {
			suit = CardSuit.Spades;
		}
		if (valString == "K") {
			rank = 13;
		} else if (valString == "Q") {
			rank = 12;
		} else if (valString == "J") {
			rank = 11;
		} else if (valString == "A") {
			rank = 1;
		} else {
			rank = Int32.Parse(valString);
		}
	}


	/// <summary>
	/// Caps the rank at 10, so Jack, Queen and King are each worth 10 and an Ace is worth 1.
	/// </summary>
	public int value {
		get { return Mathf.Min(rank, 10); }
	}

	/// <summary>
	/// On the first call it seeds lastId with a random start in 1 up to Int32.MaxValue minus 1,
	/// because Unity's integer Range excludes its max. Each call then adds one, so ids from one run
	/// never repeat.
	/// </summary>
	string NewId() {
		if (Card.lastId == 0) {
			Card.lastId = UnityEngine.Random.Range(1, Int32.MaxValue);
		}
		Card.lastId += 1;
		return Card.lastId.ToString();
	}

	public static CardSuitColor ColorForSuit(CardSuit suit) {
		switch(suit) {
			case CardSuit.Clubs:
			case CardSuit.Spades:
				return CardSuitColor.Black;
			case CardSuit.Diamonds:
			case CardSuit.Hearts:
				return CardSuitColor.Red;
		}
		return CardSuitColor.None;
	}

	public Card Copy() {
		return new Card(this);
	}

	public static int CompareRank(int r1, int r2) {
		if (r1 == r2) { return 0; }
		if (r1 < r2) {  return -1; }
		return 1;
	}

	public static int CompareSuit(CardSuit s1, CardSuit s2) {
		if (s1 == s2) { return 0; }
		// Uses enum order, so Clubs < Diamonds < Hearts < Spades.
		if (s1 < s2) {  return -1; }
		return 1;
	}

	public static int CompareCardsRankSuit(Card a, Card b) {
		int comp = CompareRank(a.rank, b.rank);
		if (comp == 0) {
			comp = CompareSuit(a.suit, b.suit);
		}
		return comp;
	}

	public static int CompareCardsSuitRank(Card a, Card b) {
		int comp = CompareSuit(a.suit, b.suit);
		if (comp == 0) {
			comp = CompareRank(a.rank, b.rank);
		}
		return comp;
	}

	/// <summary>
	/// Like Equals, from rank and suit only, so equal cards share a hash code.
	/// </summary>
	public override int GetHashCode() {
		// Suit fits in 0 to 3, so each rank and suit pair gets its own code; the 5 of Hearts gives
		// 5 * 4 + 2 = 22.
		return rank * 4 + (int)suit;
	}

	public override bool Equals(object o) {
		// an equal card is the same card, same rank, same suit.
		if (o is Card) {
			var oCard = (Card)o;
			// The id is ignored, so two copies of a card from different decks are equal.
			return (oCard.rank == rank && oCard.suit == suit);
		} 
		return false;
	}

	/// <summary>
	/// Builds the short form that the string constructor parses, such as rank 1 of Spades giving
	/// "AS" and rank 10 of Hearts giving "10H".
	/// </summary>
	public string Identifier {
		get {
			string r = null;
			switch(rank) {
				case 13: 
					r = "K"; 
					break;
				case 12: 
					r = "Q"; 
					break;
				case 11:
					r = "J";
					break;
				case 1:
					r = "A";
					break;
				default:
					r = rank.ToString();
					break;
			}
			char s = ' ';
			switch(suit) {
				case CardSuit.Clubs:
					s = 'C';
					break;
				case CardSuit.Diamonds:
					s = 'D';
					break;
				case CardSuit.Hearts:
					s = 'H';
					break;
				case CardSuit.Spades:
					s = 'S';
					break;
			}

			return string.Format("{0}{1}", r, s);
		}
	}

	public override string ToString() {
		return string.Format("[PlayingCard: Rank={0}, Suit={1}, playerId={2}]", rank, suit, playerId);
	}
}
