using UnityEngine;

/// <summary>
/// A plain class with one static field, read as SecurityInformation.installMode without any scene
/// object.
/// </summary>
public class SecurityInformation {

    // The game may only run when it was installed from the store.
    public static ApplicationInstallMode installMode = ApplicationInstallMode.Store;
}
