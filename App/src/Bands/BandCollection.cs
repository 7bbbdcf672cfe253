/*
 * Keeps an ordered list of ImageItem objects for one ParentBand. Add and Insert attach each item
 * to that band through SetHost, and ItemsChanged is raised after Add, Insert or a successful
 * RemoveItem.
 */
using System;
using System.Collections;
using System.ComponentModel;
using App.Controls;
namespace App.Bands
{
	[TypeConverterAttribute(typeof(d.BandCollectionConverter))]
	public class BandCollection:CollectionBase
	{
		EventHandler itemsChanged;
		ParentBand parentBand;

		public event EventHandler ItemsChanged
		{
			add {itemsChanged+=value;}
			remove {itemsChanged-=value;}
		}

		public BandCollection(ParentBand parentBand)
		{
			this.parentBand=parentBand;
		}

		public int Add(ImageItem item)
		{
			// A duplicate (by Equals) returns -1, leaves the list unchanged and raises no event.
			if(Contains(item))
				return -1;

			int i=InnerList.Add(item);
			item.SetHost(parentBand);

			OnItemsChanged();
			return i;
		}
		public void AddRange(ImageItem[] items)
		{
			for(int i=0;i<items.Length;i++)
			{
				// Each element goes through Add, so duplicates are skipped and ItemsChanged fires
				// once per accepted item.
				Add(items[i]);
			}
		}

		public bool Contains(ImageItem item)
		{
			return InnerList.Contains(item);
		}

		public int IndexOf(ImageItem item)
		{
			return InnerList.IndexOf(item);
		}

		public void RemoveItem(ImageItem item)
		{
			if(InnerList.Contains(item))
			{
				InnerList.Remove(item);
				OnItemsChanged();
			}
		}

		public void Insert(int index,ImageItem item)
		{
			// Unlike Add, insertion does not check for duplicates.
			InnerList.Insert(index,item);
			item.SetHost(parentBand);
			OnItemsChanged();
		}

		public ImageItem this[int index]
		{
			get{return (ImageItem)InnerList[index];}
			set{InnerList[index]=value;}
		}

		private void OnItemsChanged()
		{
			// Handlers receive this collection as sender and null event args, so they must not
			// read the args.
			if(itemsChanged!=null)
				itemsChanged(this,null);
		}
	}
}
