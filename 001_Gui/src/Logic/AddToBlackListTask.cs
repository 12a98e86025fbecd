/*
 * Queues a blacklist addition as a CustomTask that starts only while the chat client's blacklist
 * is not full.
 */
namespace Logic
{
    public sealed class AddToBlackListTask
    {
        private string _name;
        private CustomTask _task;

        private AddToBlackListTask()
        {
        }

        public static void addTask(string name)
        {
            var task = new AddToBlackListTask();

            task._name = name;
            task._task = new CustomTask(task._start, task._act, "Add to BlackList");
            GameCore.LogicSession.addTask(task._task);
        }

        bool _start()
        {
            return !GameCore.ChatClient.blackList.isFull();
        }

        void _act()
        {
            // The local list is updated before the server request; no completion condition is
            // passed, so CustomTask.handleTask returns true right after this runs.
            GameCore.ChatClient.blackList.add(_name);
            GameCore.ChatClient.SendAddToBlackList(_name);
        }

    }
}
