// Stands in for the native popups plug-in (MNP, MNPopup; the phone's dialogs, not rebuilt). A popup
// prints its title, message and actions and stays open until the host presses one of its actions
// or dismisses it.
using System;
using System.Collections.Generic;
using System.Linq;

public static class MNP
{
    public static void ShowPreloader(string title, string message) => Console.WriteLine($"[Preloader] {title}: {message}");

    public static void HidePreloader() => Console.WriteLine("[Preloader] hidden");
}

public class MNPopup
{
    public delegate void MNPopupAction();

    /// <summary>The popups on screen, the newest last.</summary>
    public static readonly List<MNPopup> Open = new List<MNPopup>();

    private readonly string title;
    private readonly string message;
    private readonly List<(string title, MNPopupAction action)> actions = new List<(string, MNPopupAction)>();
    private MNPopupAction dismissListener;

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string actionTitle, MNPopupAction action) => actions.Add((actionTitle, action));

    public void AddDismissListener(MNPopupAction listener) => dismissListener = listener;

    public void Show()
    {
        Open.Add(this);
        Console.WriteLine($"[Popup] {title}: {message} [{string.Join(" | ", actions.Select(a => a.title))}]");
    }

    /// <summary>Presses the action of that title on the newest popup holding one; false when none does.</summary>
    public static bool Press(string actionTitle)
    {
        var popup = Open.LastOrDefault(p => p.actions.Any(a => a.title == actionTitle));
        if (popup == null) return false;
        Open.Remove(popup);
        popup.actions.First(a => a.title == actionTitle).action();
        return true;
    }

    public static void Dismiss()
    {
        if (Open.Count == 0) return;
        var popup = Open[Open.Count - 1];
        Open.Remove(popup);
        popup.dismissListener?.Invoke();
    }
}
