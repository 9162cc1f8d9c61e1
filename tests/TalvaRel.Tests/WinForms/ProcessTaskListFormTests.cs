/*
 * Checks ProcessTaskListForm against a Tasks collection: added tasks appear as list rows, and
 * status changes update the row, the current action label and the count labels. Closing while a
 * task is still processing asks for confirmation. The answer comes from FormTests.Answer,
 * scheduled by Ui.Later to click the message box while Close waits on it.
 */
namespace TalvaRel.Tests.WinForms
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using TalvaRel.Windows.Forms;
    using Xunit;

    public class ProcessTaskListFormTests
    {
        /// <summary>
        /// Task actions; the list shows the Description text where there is one, so Copy appears as
        /// "Copy the files".
        /// </summary>
        private enum Actions
        {
            [Description("Copy the files")]
            Copy,
            Move
        }

        /// <summary>
        /// Finds a control by name anywhere under the form; Single fails if the name is missing or
        /// repeated.
        /// </summary>
        private static string Text(Control form, string name)
        {
            return form.Controls.Find(name, true).Single().Text;
        }

        /// <summary>
        /// Tasks changing status update the list row, the current action and the counts; closing
        /// while a task still runs asks, and "Yes" aborts it and tells the listeners.
        /// </summary>
        [Fact]
        public void TasksChangeStatus()
        {
            using (ProcessTaskListForm form = new ProcessTaskListForm())
            {
                Tasks tasks = new Tasks();
                List<TaskStatus> changes = new List<TaskStatus>();
                tasks.TaskStatusChanged += (s, e) => changes.Add(e.Task.Status);
                form.Tasks = tasks;
                form.Show();
                tasks.Add(Actions.Copy, TaskStatus.Awaiting, null);
                tasks.Add(Actions.Move, TaskStatus.Awaiting, null);
                Ui.Pump();

                System.Windows.Forms.ListView list = (System.Windows.Forms.ListView)form.Controls.Find("listView1", true).Single();
                Assert.Equal(2, list.Items.Count);
                Assert.Equal("Copy the files", list.Items[0].SubItems[1].Text);
                Assert.Equal(6, list.SmallImageList.Images.Count);

                tasks[0].ChangeStatus(TaskStatus.Processing, "copying");
                Assert.Equal("Processing", list.Items[0].SubItems[2].Text);
                // The row's image key is the status name.
                Assert.Equal("Processing", list.Items[0].ImageKey);
                Assert.Equal("copying", list.Items[0].SubItems[3].Text);
                Assert.Equal("Copy the files", Text(form, "labelAction"));

                tasks[0].Status = TaskStatus.Success;
                tasks[1].Status = TaskStatus.Failure;
                Assert.Equal("2 Tasks", Text(form, "labelStatTotal"));
                Assert.Equal("1 Success", Text(form, "labelStatSuccess"));
                Assert.Equal("1 Failed", Text(form, "labelStatFailed"));
                // Skip(1) leaves out the Processing change made through ChangeStatus.
                Assert.Equal(new[] { TaskStatus.Success, TaskStatus.Failure }, changes.Skip(1).ToArray());

                // A running task makes closing ask first.
                int cancelled = 0;
                form.TaskListCancelled += (s, e) => cancelled++;
                tasks.Add(Actions.Move, TaskStatus.Processing, null);
                Ui.Later(200, () => FormTests.Answer("Yes"));
                form.Close();
                Ui.Pump();
                // Answering Yes aborts the running task and raises TaskListCancelled, while the
                // form stays undisposed.
                Assert.False(form.IsDisposed);
                Assert.Equal(TaskStatus.Aborting, tasks[2].Status);
                Assert.Equal(1, cancelled);
                // The layout keeps panel2 above the close button.
                Assert.True(form.Controls.Find("panel2", true).Single().Bottom < form.Controls.Find("buttonClose", true).Single().Top);

                // Another collection takes the list over; the old one keeps its tasks.
                form.Tasks = new Tasks();
                Assert.Equal(3, tasks.Count);
                // Switching collections clears the rows without removing tasks from the old
                // collection.
                Assert.Empty(list.Items);
            }
        }
    }
}
