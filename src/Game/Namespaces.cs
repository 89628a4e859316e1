// Namespaces that scripts import with using directives while no type lives in them yet.
namespace Game.DataStructure { }
namespace Game.Info { }
namespace Game.GameProxy { }
