// Named in usings (QuitWindow.cs, SaveWindow.cs); it holds no types.
namespace IRImageLib { }
