// Stand-in for the GemCsv (CSV/XLS reader) and C31x libraries: src only imports their namespaces (using directives) and calls
// nothing from them, so each namespace holds one empty placeholder type.
namespace GemCsv
{
    internal static class Placeholder { }
}

namespace C31x
{
    internal static class Placeholder { }
}
