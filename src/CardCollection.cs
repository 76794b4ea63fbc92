/*
 * An ordered, serializable list of cards with blackjack-style totals, sorting, shuffling and
 * parsing from comma-separated card codes. Lookups and removals first match by card id and then
 * fall back to Card.Equals, which compares rank and suit. Instances can also come from a shared
 * object pool through Get and go back through Release, which empties them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public enum CardSort {
	RankSuit, 	// sort by rank first, then by suit.
	SuitRank,  	// sort by suit first, then by rank.
}

[JsonObject(MemberSerialization.OptIn, MemberSerialization = MemberSerialization.OptIn)] 
public class CardCollection : IEnumerable<Card>, ICollection<Card> {
	[JsonProperty]
	protected List<Card> cards;

	[JsonConstructor]
	public CardCollection() {
		cards = new List<Card>(6);
	}

	public CardCollection(CardCollection toCopy) : this() {
		foreach(var c in toCopy.cards) {
			cards.Add(new Card(c));
		}
	}

	public int Count {
		get {
			return cards.Count;
		}
	}

	/// <summary>
	/// Returns null for an index at or past the end instead of throwing; a negative index still
	/// throws.
	/// </summary>
	public Card this[int i] {
		get {
		  if (i < cards.Count) {
		    return cards[i];
		  } else {
		    return null;
		  }
		}
	}

	public IEnumerator<Card> GetEnumerator() {
		return cards.GetEnumerator ();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return cards.GetEnumerator ();
	}

	public Card LastCard {
		get {
			if (cards.Count > 0) {
				return cards[cards.Count-1];
			}
			return null;
		}
	}

	public bool isPair {
		get {
			return (cards.Count == 2 && cards[0].rank == cards [1].rank);
		}
	}

	/// <summary>
	/// Sums Card.value over face-up non-Aces and skips face-down cards, so face-up K, 5 and A with
	/// one card face down give 15.
	/// </summary>
	public int nonAceCount {
		get {
			var count = 0;
			for (int i = 0; i < cards.Count; i++) {
				if (cards[i].state == CardState.FaceDown) {continue;}
				if (cards[i].rank != 1) {
					count += cards[i].value;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Counts only face-up Aces, so it pairs with nonAceCount to let callers choose each Ace's
	/// worth.
	/// </summary>
	public int countAces {
		get {
			var count = 0;
			for (int i = 0; i < cards.Count; i++) {
				if (cards[i].state == CardState.FaceDown) {continue;}
				if (cards[i].rank == 1) {
					count += 1;
				}
			}
			return count;
		}
	}

	public string StringRepresentation {
		get {
			var sb = new StringBuilder();
			for (var i = 0; i < cards.Count; i++) {
				var card = cards[i];
				if (i > 0) {
					sb.Append(',');
				}
				sb.Append(card.Identifier);
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Deep copy: each card goes through the Card copy constructor, so ids are kept and later
	/// changes to one collection's cards do not reach the other.
	/// </summary>
	public CardCollection Copy() {
		CardCollection copy = new CardCollection();
		foreach(Card card in cards) {
			copy.cards.Add(card.Copy());
		}
		return copy;
	}

	public void CopyTo(Card[] array, int arrayIndex) {
		cards.CopyTo(array, arrayIndex);
	}

	/// <summary>
	/// Walks back from the end and pads with null when count is larger than Count, so asking for 3
	/// from [A, B] gives [B, A, null]. The result comes from the pool, so callers should Release
	/// it.
	/// </summary>
	public CardCollection LastCards(int count) {
		CardCollection last = CardCollection.Get();

		for (int i = 0; i < count; i++) {
			last.Add(i < Count ? this[Count-1-i] : null);
		}
		return last;
	}

	public void ForEach(Action<Card> fn) {
		for (int i = 0; i < cards.Count; i++) {
			fn(cards[i]);
		}
	}

	public int GetRankCount(int rank) {
		var count = 0;
		foreach(var card in cards) {
			if (card.rank == rank) {
				count++;
			}
		}
		return count;
	}

	public int[] GetRanks() {
		var ranks = new List<int>();
		foreach(var card in cards) {
			if (!ranks.Contains(card.rank)) {
				ranks.Add(card.rank);
			}
		}
		ranks.Sort();
		return ranks.ToArray();
	}

	/// <summary>
	/// A match by id comes first; if none is found, List.Contains uses Card.Equals, so any card of
	/// the same rank and suit also counts.
	/// </summary>
	public bool Contains(Card card) {
		for (int i = 0 ; i < cards.Count ; i++) {
			var c = cards[i];
			if (c.id == card.id) {
				return true;
			}
		}
		return cards.Contains(card);
	}

	/// <summary>
	/// Fisher-Yates: each position swaps with a random index from itself to the end, because
	/// Unity's integer Range excludes Count.
	/// </summary>
	public void Shuffle() {
		if (cards.Count == 0) {
			return;
		}
		for (int i = 0; i < cards.Count-1; i++) {
			int random = UnityEngine.Random.Range (i, cards.Count);
			if (random == i) { continue; }
			Card tmp = cards[i];
			cards[i] = cards[random];
			cards[random] = tmp;
		}
	}

	public void Add(Card card) {
		cards.Add (card);
	}

	public void Add(params Card[] cards) {
		for(int i = 0; i < cards.Length; i++) {
			this.cards.Add(cards[i]);
		}
	}

	public void Insert(int index, Card card) {
		cards.Insert(index, card);
	}

	/// <summary>
	/// Adds the same Card objects, not copies, so both collections share them.
	/// </summary>
	public void Add(CardCollection collection) {
		foreach(var card in collection) {
			cards.Add(card);
		}
	}

	public void Add(List<Card> list) {
		foreach(var card in list) {
			cards.Add(card);
		}
	}

	public void Sort(CardSort sort) {
		switch (sort) {
			case CardSort.RankSuit:
			Sort(Card.CompareCardsRankSuit);
			break;
			case CardSort.SuitRank:
			Sort(Card.CompareCardsSuitRank);
			break;
		}
	}

	public void Sort(Comparison<Card> comparison) {
		cards.Sort(comparison);
	}



	public int CardCountWithSuit(CardSuit suit) {
		var count = 0;
		for (int i = 0; i < cards.Count; i++) {
			if (cards[i].suit == suit) {
				count++;
			}
		}
		return count;
	}

	public Card[] ToArray() {
		return cards.ToArray();
	}

	public Card RemoveAt(int index) {
		var card = cards[index];
		cards.RemoveAt(index);
		return card;
	}

	public void RemoveAllCards() {
		cards.Clear();
	}

	public void Clear() {
		cards.Clear();
	}
	public bool IsReadOnly {
		get {
			return false;
		}
	}

	/// <summary>
	/// Removes one card, the first with a matching id. Otherwise it removes the first card equal by
	/// rank and suit, which may be a different object.
	/// </summary>
	public bool Remove(Card card) {
		for (int i = 0 ; i < cards.Count ; i++) {
			var c = cards[i];
			if (c.id == card.id) {
				cards.Remove(c);
				return true;
			}
		}
		if (cards.Contains(card)) {
			cards.Remove(card);
			return true;
		}
		return false;
	}

	public bool Remove(CardCollection cardsToRemove) {
		var removedAny = false;
		foreach(var card in cardsToRemove) {
			// Remove runs before the OR so that it is called for every card, even after one
			// removal has already made removedAny true.
			removedAny = Remove(card) || removedAny;
		}
		return removedAny;
	}

	public void Reverse() {
		cards.Reverse();
	}

	/// <summary>
	/// On an empty collection LastCard is null and RemoveAt(-1) throws.
	/// </summary>
	public Card RemoveLastCard() {
		var card = LastCard;
		cards.RemoveAt(cards.Count-1);
		return card;
	}

	/// <summary>
	/// Unlike Contains, this checks rank and suit equality first and falls back to id.
	/// </summary>
	public int IndexOfCard(Card card) {
		if (cards.Contains(card)) {
			return cards.IndexOf(card);
		}
		for (int i = 0 ; i < cards.Count ; i++) {
			var c = cards[i];
			if (c.id == card.id) {
				return i;
			}
		}
		return -1;
	}

	public override string ToString() {
		return string.Format ("[CardCollection: Count={0}, {1}]", Count, Newtonsoft.Json.JsonConvert.SerializeObject(cards, Newtonsoft.Json.Formatting.Indented));
	}

	/// <summary>
	/// Each comma-separated code goes through the Card string constructor and gets the given state.
	/// It returns this so calls can be chained.
	/// </summary>
	public CardCollection AddPlayingCardsFromString(string s, CardState state = CardState.FaceDown) {
		string[] components = s.Split(new []{','});
		foreach(var component in components) {
			var card = new Card(component);
			card.state = state;
			Add(card);
		}
		return this;
	}
	#region POOLING
	private static bool hasRegistered = false;

	/// <summary>
	/// Registers the allocator and cleanup with ObjectPool once, lazily, on the first Get.
	/// </summary>
	static void RegisterPool() {
		if (!hasRegistered) {
			ObjectPool.RegisterPool<CardCollection>(CollectionAllocator, PoolCleanup);
			hasRegistered = true;
		}
	}


	static object CollectionAllocator() {
		return new CardCollection();
	}

	/// <summary>
	/// Runs when a collection is released, so a collection taken again from the pool starts empty.
	/// </summary>
	static void PoolCleanup(object o) {
		((CardCollection)o).Clear();
	}
  
	public static CardCollection Get() {
		RegisterPool();
		return ObjectPool.GetPooledObject<CardCollection>();
	}

	public void Release() {
		ObjectPool.ReleasePooledObject<CardCollection>(this);
	}
	#endregion
}
