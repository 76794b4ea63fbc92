using System;

// Screen transitions between the app's full-screen dialogs. The app ships no transition art, so
// the screen counts as covered at once and the dialog opens as soon as asked.
public static class AppVfxManager
{
	public static void ShowTransition(Action onCovered)
	{
		onCovered();
	}

	public static void ShowTransitionInsufficientFunds(Action onCovered)
	{
		ShowTransition(onCovered);
	}
}
