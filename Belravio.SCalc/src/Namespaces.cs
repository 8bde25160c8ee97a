// A namespace that MainForm.cs imports and that holds no type of its own yet.
namespace Belravio.SScript.Linguistics { }
