// Namespaces that source files import and that hold no type of their own yet.
namespace Belravio.SScript.Values { }
namespace Belravio.SScript.Objects.Internal { }
namespace Belravio.SScript.Generators { }
namespace Belravio.Generic { }
