// Stand-in for the Unibill billing plug-in: a store that is not rebuilt. Its products come from
// catalogue.txt beside this file. It answers unpaid: a purchase is refused (printed) and completes
// nothing. Only a test's own call to AcceptPayments makes it take payments; then a purchase raises
// onPurchaseComplete, and restoreTransactions raises it again for each one bought.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public enum UnibillState
{
	SUCCESS
}

public class PurchasableItem
{
	public string Id { get; internal set; }
	public string localizedTitle { get; internal set; }
	public string localizedDescription { get; internal set; }
	public string localizedPriceString { get; internal set; }
}

public static class Unibiller
{
	private static Dictionary<string, PurchasableItem> _items = new Dictionary<string, PurchasableItem>();
	private static List<PurchasableItem> _bought = new List<PurchasableItem>();
	private static bool _acceptsPayments;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<bool> onTransactionsRestored;

	public static bool Initialised { get; private set; }

	static Unibiller()
	{
		Engine.reset += Clear;
	}

	public static void Initialise()
	{
		using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("catalogue.txt")))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string[] fields = line.Split('\t');
				if (line.StartsWith("#") || fields.Length != 4)
					continue;
				PurchasableItem item = new PurchasableItem();
				item.Id = fields[0];
				item.localizedTitle = fields[1];
				item.localizedDescription = fields[2];
				item.localizedPriceString = fields[3];
				_items[item.Id] = item;
			}
		}
		Initialised = true;
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item;
		_items.TryGetValue(id, out item);
		return item;
	}

	public static void initiatePurchase(string id)
	{
		if (!_acceptsPayments)
		{
			Console.WriteLine("[billing] purchase of " + id + " refused");
			return;
		}
		PurchasableItem item = GetPurchasableItemById(id);
		_bought.Add(item);
		Console.WriteLine("[billing] " + id + " bought");
		if (onPurchaseComplete != null)
			onPurchaseComplete(item);
	}

	public static void restoreTransactions()
	{
		Console.WriteLine("[billing] " + _bought.Count + " purchases restored");
		foreach (PurchasableItem item in _bought.ToArray())
		{
			if (onPurchaseComplete != null)
				onPurchaseComplete(item);
		}
		if (onTransactionsRestored != null)
			onTransactionsRestored(true);
	}

	// For tests only: from now on purchases are paid.
	public static void AcceptPayments()
	{
		_acceptsPayments = true;
	}

	private static void Clear()
	{
		_items.Clear();
		_bought.Clear();
		_acceptsPayments = false;
		onBillerReady = null;
		onPurchaseComplete = null;
		onTransactionsRestored = null;
		Initialised = false;
	}
}
