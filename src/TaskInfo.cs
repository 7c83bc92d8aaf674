/*
 * Property bag describing a task by id, size, source, window, callback and two configuration
 * paths.
 */
namespace MaxServer
{
    class TaskInfo
    {
        internal string TaskId { get; set; }

        internal int Height { get; set; }

        internal int Width { get; set; }

        internal string Source { get; set; }

        internal string TaskWin { get; set; }

        internal string CallBack360 { get; set; }

        internal string modelConfigPath { get; set; }

        internal string renderConfigPath { get; set; }

    }

}
