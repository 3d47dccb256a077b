/*
 * Shows a list of tasks whose binding context is a TasksViewModel built from the IApp and
 * IPageInteractionContext services plus the search, addClause and autoClose values. Two toolbar
 * items hand their taps to the view model's SendPicturesCommand and NewTaskCommand. Selecting a
 * task stores it as PageResult. When both navigation pages are set, the task is passed to the
 * target page and this page leaves the stack; otherwise the base selection handler runs.
 * OnCurrentScroll asks the view model for more data once the last loaded task is visible.
 */
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Tools;
using Infrastructure;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Tasks
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TasksPage : BaseContentPage
	{
		#region Local Variables

		private elleDor.Views.Tools.Tasks.TasksViewModel vm;

		#endregion

		#region Constructor

		public TasksPage()
		{
			Init();
		}

		public TasksPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null)
		{
			Init(PageNavigateTo, PageNavigateFrom);
		}

		public TasksPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "")
		{
			Init(PageNavigateTo, PageNavigateFrom, search);
		}

		public TasksPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "")
		{
			Init(PageNavigateTo, PageNavigateFrom, search, addClause);
		}

		public TasksPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "", bool autoClose = false)
		{
			Init(PageNavigateTo, PageNavigateFrom, search, addClause, autoClose);
		}

		/// <summary>
		/// The navigation pages are stored before InitializeComponent, and vm is created before the
		/// toolbar items, which read their commands from it.
		/// </summary>
		private void Init(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "", bool autoClose = false)
		{
			Title = jalmerexRES.Tasks;
			IconImageSource = "overview.png";
			_PageNavigateFrom = PageNavigateFrom;
			_PageNavigateTo = PageNavigateTo;

			InitializeComponent();

			BindingContext = vm = new elleDor.Views.Tools.Tasks.TasksViewModel(Get<IApp>(), Get<IPageInteractionContext>(),  search, addClause, autoClose);

			ToolbarItem SearchToolbarItem = new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => { })
			{
				Command = vm.SendPicturesCommand
			};
			ToolbarItems.Add(SearchToolbarItem);

			ToolbarItem AddTaskToolBarItem = new ToolbarItem(jalmerexRES.TaskNewTask, "newitem.png", () => { })
			{
				Command = vm.NewTaskCommand
			};
			ToolbarItems.Add(AddTaskToolBarItem);
		}
		#endregion
		#region Local Events

		private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
		{
			if (sender is CollectionView && vm != null)
			{
				PageResult = (TaskVO)lstTasks.SelectedItem;
				if (_PageNavigateTo != null && _PageNavigateFrom != null)
				{
					// The stack is copied first so that removing this page inside the loop does
					// not change the list being enumerated.
					var exitingItem = Navigation.NavigationStack.ToList();
					foreach (var item in exitingItem)
					{
						if (item == this)
						{
							var param = _PageNavigateTo;
							param.PageVO = (TaskVO)lstTasks.SelectedItem;
							// When the target and the origin are the same page, nothing is pushed:
							// the target still gets PageVO, and this page is only removed.
							if (_PageNavigateTo != _PageNavigateFrom)
							{
								await Navigation.PushAsync(param);
							}
							Navigation.RemovePage(item);
						}
					}
				}
				else
				{
					await OnCollectionViewSelected(sender, e, typeof(TaskVO));
				}
			}
		}

		private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
		{
			OnCollectionViewScrolled(sender, e);
		}

		public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
		{
			// Returning false tells the caller that no data was loaded.
			if (vm.Tasks == null)
			{
				return false;
			}

			// For example, with 20 tasks loaded and index 19 visible, more data loads only if
			// ItemIsLast holds for that task.
			if (!vm.Tasks.ItemIsLast(vm.Tasks[LastVisibleItemIndex]))
			{
				return false;
			}

			await vm.LoadMoreData();

			return true;
		}
		#endregion
	}
}
