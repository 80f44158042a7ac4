using System;
using System.Diagnostics;
using I2.Loc;
using UnityEngine;
using Debug = UnityEngine.Debug;

// Stops the game while a known in-app-purchase cracking tool runs on this machine.
public class AntiCheatController : Singleton<AntiCheatController>
{
    /// <summary>
    /// Entries are matched as substrings of the lowercased process name, so they must stay
    /// lowercase.
    /// </summary>
    static readonly string[] IAPHackingApps =
    {
        "luckypatcher",
        "lucky_patcher",
        "freedom",
        "creehack",
        "gamekiller",
        "gamehacker",
        "iapcracker",
        "localiapstore"
    };

    public void DetectIAPHackingApp()
    {
        string hackingApp = FindRunningIAPHackingApp();
        if (hackingApp == null)
        {
            return;
        }

        Debug.LogWarning("IAP hacking app running: " + hackingApp);
        // The game quits only when the player confirms the alert.
        DialogController.ShowConfirmAlertDialog(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("IAPHackingAppDetected") + " (" + hackingApp + ")", true, false, () =>
        {
            Application.Quit();
        });
    }

    static string FindRunningIAPHackingApp()
    {
        Process[] processes;
        try
        {
            // Listing processes can throw where the platform forbids it. Nothing is then detected.
            processes = Process.GetProcesses();
        }
        catch (Exception)
        {
            return null;
        }

        foreach (Process process in processes)
        {
            string name;
            try
            {
                name = process.ProcessName.ToLowerInvariant();
            }
            catch (Exception)
            {
                // A process that exits or denies access while being read is skipped, and the
                // finally block still disposes it.
                continue;
            }
            finally
            {
                process.Dispose();
            }

            foreach (string hackingApp in IAPHackingApps)
            {
                if (name.Contains(hackingApp))
                {
                    return hackingApp;
                }
            }
        }
        return null;
    }
}
