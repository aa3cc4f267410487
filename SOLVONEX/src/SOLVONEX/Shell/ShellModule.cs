/*
 * Empty class that App.RegisterTypes uses only as a handle to this assembly for the attribute
 * scan.
 */
using DevExpress.Xpf.Core;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using System.Windows;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Services;
using Prism.Mvvm;
using SOLVONEX.SharedLibrary.DependencyInjection;

namespace SOLVONEX.Shell
{
    /// <summary>
    /// Represents the ShellModule class.
    /// </summary>
    public class ShellModule

    {
        public ShellModule()
        {
        }
    }
}
