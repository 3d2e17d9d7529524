// Stand-in for MvvmCross's Android side (not available from any registry here): MvxRecyclerView, a
// RecyclerView whose rows are made from an item layout (MvxItemTemplate or ItemTemplateId, or one per
// item through a template selector), each bound to its item, with commands for a click and a long click
// on a row. Written from this repo's callers.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates
{
	public interface IMvxTemplateSelector
	{
		int ItemTemplateId { get; set; }

		int GetItemViewType(object forItemObject);

		int GetItemLayoutId(int fromViewType);
	}

	/// <summary>
	/// The one item layout for every item.
	/// </summary>
	public class MvxDefaultTemplateSelector : IMvxTemplateSelector
	{
		public int ItemTemplateId { get; set; }

		public int GetItemViewType(object forItemObject)
			=> ItemTemplateId;

		public int GetItemLayoutId(int fromViewType)
			=> fromViewType;
	}
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
	public class MvxRecyclerView : AndroidRecyclerView
	{
		private readonly MvxRecyclerAdapter _adapter;

		public MvxRecyclerView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			ItemTemplateSelector = new MvxDefaultTemplateSelector { ItemTemplateId = attrs?.GetAttributeResourceValue(XmlAttributeSet.AppNamespace, "MvxItemTemplate", 0) ?? 0 };
			SetAdapter(_adapter = new MvxRecyclerAdapter(this));
		}

		public IEnumerable ItemsSource
		{
			get => _adapter.ItemsSource;
			set => _adapter.ItemsSource = value;
		}

		public int ItemTemplateId
		{
			get => ItemTemplateSelector.ItemTemplateId;
			set => ItemTemplateSelector.ItemTemplateId = value;
		}

		public IMvxTemplateSelector ItemTemplateSelector { get; set; }

		/// <summary>
		/// Runs with the row's item.
		/// </summary>
		public ICommand ItemClick { get; set; }

		public ICommand ItemLongClick { get; set; }
	}

	internal sealed class MvxRecyclerAdapter : AndroidRecyclerView.Adapter
	{
		private readonly MvxRecyclerView _recyclerView;
		private IEnumerable _itemsSource;

		public MvxRecyclerAdapter(MvxRecyclerView recyclerView)
			=> _recyclerView = recyclerView;

		/// <summary>
		/// Rows follow the changes of an observable collection.
		/// </summary>
		public IEnumerable ItemsSource
		{
			get => _itemsSource;
			set
			{
				if (_itemsSource is INotifyCollectionChanged previous)
					previous.CollectionChanged -= OnCollectionChanged;
				_itemsSource = value;
				if (value is INotifyCollectionChanged observable)
					observable.CollectionChanged += OnCollectionChanged;
				NotifyDataSetChanged();
			}
		}

		public override int ItemCount => _itemsSource?.Cast<object>().Count() ?? 0;

		public override int GetItemViewType(int position)
			=> _recyclerView.ItemTemplateSelector.GetItemViewType(GetItem(position));

		public override AndroidRecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var bindingContext = new MvxBindingContext();
			var view = MvxBindingInflater.Inflate(parent.Context, bindingContext, _recyclerView.ItemTemplateSelector.GetItemLayoutId(viewType), parent);
			return new MvxRecyclerViewHolder(view, bindingContext, _recyclerView);
		}

		public override void OnBindViewHolder(AndroidRecyclerView.ViewHolder holder, int position)
			=> ((MvxRecyclerViewHolder)holder).BindingContext.DataContext = GetItem(position);

		public override void OnViewRecycled(AndroidRecyclerView.ViewHolder holder)
			=> ((MvxRecyclerViewHolder)holder).BindingContext.DataContext = null;

		private object GetItem(int position)
			=> _itemsSource is IList list ? list[position] : _itemsSource.Cast<object>().ElementAt(position);

		/// <summary>
		/// Every collection change reloads all the rows in this stub. The MvvmCross adapter reports
		/// an add, remove, move or replace as item-range changes and reloads everything only on a
		/// reset, so row animations and kept scroll positions differ.
		/// </summary>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			=> NotifyDataSetChanged();
	}

	internal sealed class MvxRecyclerViewHolder : AndroidRecyclerView.ViewHolder
	{
		public MvxRecyclerViewHolder(View itemView, MvxBindingContext bindingContext, MvxRecyclerView recyclerView)
			: base(itemView)
		{
			BindingContext = bindingContext;
			itemView.Click += (sender, e) => Execute(recyclerView.ItemClick);
			itemView.LongClick += (sender, e) => e.Handled = Execute(recyclerView.ItemLongClick);
		}

		public MvxBindingContext BindingContext { get; }

		private bool Execute(ICommand command)
		{
			var item = BindingContext.DataContext;
			if (command?.CanExecute(item) != true)
				return false;
			command.Execute(item);
			return true;
		}
	}
}
