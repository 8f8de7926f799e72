namespace GGKit {}
namespace GGKit.PLinq {}
namespace PCore {}
namespace GGUtil {}
