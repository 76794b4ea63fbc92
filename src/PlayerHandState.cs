/*
 * Hand states are bit flags that combine, e.g. Stand|Double is 10; zero has no name.
 */
using System;

[Flags]
public enum PlayerHandState
{
	Open = 1,
	Stand = 2,
	Bust = 4,
	Double = 8,
	Blackjack = 16,
	Win = 32
}
