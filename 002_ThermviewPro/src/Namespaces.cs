// Named in usings (PageImg.xaml.cs, QuitWindow.cs, SaveWindow.cs); they hold no types.
namespace IRImageLib { }
namespace WpfApplication1 { }
