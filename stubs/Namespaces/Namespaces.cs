// Stand-in for namespaces of outside libraries that src only imports and takes no type from:
// TorbeVo (LevelNode.new.cs) and Dinosaur (FriendSlider.cs, whose friend data types are the
// game's own).
namespace TorbeVo { }

namespace Dinosaur { }
