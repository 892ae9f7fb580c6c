using UnityEngine;

/// <summary>
/// Transition edge of Uni Web View.
/// </summary>
public enum UniWebViewTransitionEdge {
    /// <summary>
    /// No transition. Usually it means the view will show or hide immediately.
    /// </summary>
    None,
    /// <summary>
    /// Show or hide the web view from top edge.
    /// </summary>
    Top,
    /// <summary>
    /// Show or hide the webview from left edge.
    /// </summary>
    Left,
    /// <summary>
    /// Show or hide the webview from bottom edge.
    /// </summary>
    Bottom,
    /// <summary>
    /// Show or hide the webview from right edge.
    /// </summary>
    Right
}

/// <summary>
/// Orientation of the screen.
/// </summary>
public enum UniWebViewOrientation {
    /// <summary>
    /// Portrait direction
    /// </summary>
    Portrait,
    /// <summary>
    /// LandScape direction
    /// </summary>
    LandScape
}
