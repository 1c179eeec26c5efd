// Stand-in for uniSWF's pumpkin.ui and pumpkin.utils namespaces: src imports them but uses none of their types.
namespace pumpkin.ui { }
namespace pumpkin.utils { }
