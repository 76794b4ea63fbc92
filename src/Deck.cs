/*
 * Base deck with no cards: DealCard gives null, Count 0 and Shuffle does nothing, so subclasses
 * override all three.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn, MemberSerialization = MemberSerialization.OptIn)]
public class Deck {
  public Deck() {}
  public virtual Card DealCard() {
    return null;
  }

  public virtual int Count {get;}
  
  public virtual void Shuffle() {}
}
