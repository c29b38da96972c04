/*
 * Keeps one shared PropertyChangedEventArgs per property name, so raising PropertyChanged for
 * these properties reuses an existing object instead of allocating a new one each time. The
 * instances can be shared across all objects and threads, because their PropertyName is fixed at
 * construction and cannot be changed. Each string must match the property it reports exactly, in
 * spelling and case, or bindings that watch that property will not refresh.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class PropertyChangeArgs
{
    internal static readonly PropertyChangedEventArgs CompletedDate = new PropertyChangedEventArgs("CompletedDate");

    internal static readonly PropertyChangedEventArgs DisplayName = new PropertyChangedEventArgs("DisplayName");

    internal static readonly PropertyChangedEventArgs Email = new PropertyChangedEventArgs("Email");

    internal static readonly PropertyChangedEventArgs GivenName = new PropertyChangedEventArgs("GivenName");

    internal static readonly PropertyChangedEventArgs IsComplete = new PropertyChangedEventArgs("IsComplete");

    internal static readonly PropertyChangedEventArgs NeedToDoItemId = new PropertyChangedEventArgs("NeedToDoItemId");

    internal static readonly PropertyChangedEventArgs NeedToKnowItemId = new PropertyChangedEventArgs("NeedToKnowItemId");

    internal static readonly PropertyChangedEventArgs OnCampusStatus = new PropertyChangedEventArgs("OnCampusStatus");

    internal static readonly PropertyChangedEventArgs StudentCohortFlag = new PropertyChangedEventArgs("StudentCohortFlag");

    internal static readonly PropertyChangedEventArgs StudentId = new PropertyChangedEventArgs("StudentId");

    internal static readonly PropertyChangedEventArgs Surname = new PropertyChangedEventArgs("Surname");

    internal static readonly PropertyChangedEventArgs UserId = new PropertyChangedEventArgs("UserId");

    internal static readonly PropertyChangedEventArgs Username = new PropertyChangedEventArgs("Username");

    internal static readonly PropertyChangedEventArgs UserPrincipalName = new PropertyChangedEventArgs("UserPrincipalName");

    /// <summary>
    /// A new property needs a new instance here with its exact name. Nothing checks these strings
    /// against the real properties.
    /// </summary>
    internal static readonly PropertyChangedEventArgs UserType = new PropertyChangedEventArgs("UserType");
}
