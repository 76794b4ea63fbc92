/// <summary>
/// Show only calls the inherited generic LoadPrefab with DebugConsole as its type argument.
/// </summary>
public class DebugConsole : PresentableGameObject
{
    public static void Show()
    {
        LoadPrefab<DebugConsole>();
    }
}
