using Newtonsoft.Json;

// Title data "mainMenuConfig"; the menu reads nothing from it yet.
[JsonObject(MemberSerialization.OptIn)]
public class MainMenuConfig
{
}
