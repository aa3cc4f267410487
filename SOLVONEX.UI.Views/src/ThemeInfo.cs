using System.Windows;

// The default styles of the controls that override DefaultStyleKey (CustomWorkTimeControl,
// SubstituteAssistantControl) are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
