// Namespaces that the code imports, though it uses no type from them.
namespace LanlaZa.Interfaces { }
namespace LanlaZa.Extensions.LanlaZa.IO.Interfaces { }
