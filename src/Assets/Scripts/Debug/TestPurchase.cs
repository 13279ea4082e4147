/*
 * A debug IMGUI panel for exercising in-app purchases through Shop.PurchaseManager. Awake
 * initializes the manager. OnGUI draws the purchase buttons only while IsEnablePurchased is true.
 * One button fetches the shop list and consumes any pending purchases it returns, one buys a fixed
 * product, one consumes the purchase kept from the last successful buy, and one consumes pending
 * purchases directly by product ID. Callbacks append their outcomes to DebugStringBuilder, and the
 * list fetch also replaces ProductInfoText; both are shown in text areas at the bottom on every
 * GUI pass.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;


public class TestPurchase : MonoBehaviour
{
	/// <summary>
	/// 商品ID一覧
	/// </summary>
	readonly string[] ProductIds = {"bok.test0001", "bok.test0002"};
	/// <summary>
	/// Holds the latest list-fetch report or failure message, and is replaced rather than appended
	/// on each fetch.
	/// </summary>
	private string ProductInfoText = string.Empty;


	List<string> ProductList { get; set; }


	/// <summary>
	/// Running log of callback results; nothing here ever clears it, so it grows for the lifetime
	/// of the component.
	/// </summary>
	StringBuilder	DebugStringBuilder = new StringBuilder();

	/// <summary>
	/// Set from the last successful PurchaseStart; while non-null the consume button is drawn, and
	/// the consume callback resets it to null.
	/// </summary>
	Shop.PurchaseInfo	PurchasedInfo = null;

	void Awake()
	{
		// Runs once, before any OnGUI pass reads IsEnablePurchased or issues shop calls.
		Shop.PurchaseManager.Initialize();
		PurchasedInfo = null;
	}


	void OnGUI()
	{
		if( Shop.PurchaseManager.IsEnablePurchased )
		{
			if( GUI.Button(new Rect(10, 10, 150, 100), "ストア商品一覧\nを取得") )
			{
				// The callback receives a result, the pending purchases and a product collection
				// whose entries are read through Value.
				Shop.PurchaseManager.GetShopList( (result, purchases, products) =>
				{
					if (result == Shop.eResult.SUCCESS)
					{
						var sb = new StringBuilder();

						// 未購入の消費
						if( purchases != null )
						{
							foreach( var p in purchases )
							{
								// Consume successes are written into the same sb, so they appear
								// in the report only if this callback runs before sb is read at
								// the end of this block; failures go straight to
								// DebugStringBuilder.
								Shop.PurchaseManager.PurchaseEnd( p, (consume_result, purchase) =>
								{
									if( consume_result == Shop.eResult.SUCCESS )
									{
										sb.AppendLine( "消費した商品:" );
										if( purchase != null )
										{
											sb.AppendLine( string.Format( "プロダクトID:{0}, レシート:{1}, トランザクションID:{2}, シグネチャ:{3}", purchase.ProductId, purchase.Receipt, purchase.TransactionId, purchase.Signature ) );
										}
										else
										{
											sb.AppendLine( "NULL" );
										}
									}
									else if( consume_result == Shop.eResult.FAILED )
									{
										string buf = "購入商品の消費に失敗しました";
										DebugStringBuilder.AppendLine( buf );
									}
								});
							}
						}

						sb.AppendLine( "商品の一覧取得に成功" );
						sb.AppendLine( string.Empty );
						
						sb.AppendLine( "リクエストProductIds :" );
						foreach( var pid in ProductIds )
						{
							sb.AppendLine( string.Format( "=> {0}", pid ) );
						}
						sb.AppendLine( string.Empty );
						
						sb.AppendLine( "未決済商品の一覧: " );
						if( purchases != null )
						{
							foreach (var p in purchases)
							{
								sb.AppendLine(string.Format("プロダクトID:{0}, レシート:{1}, トランザクションID:{2}, シグネチャ:{3}",
									p.ProductId, p.Receipt, p.TransactionId, p.Signature));
							}
						}
						else
						{
							sb.AppendLine( "NULL" );
						}
						sb.AppendLine( string.Empty );
						
						sb.AppendLine( "取得商品の一覧: " );
						if( products != null )
						{
							foreach (var p in products)
							{
								sb.AppendLine(string.Format("商品名: {0}, 値段: {1}, 説明: {2}, 値段表示: {3}",
									p.Value.Name, p.Value.Price, p.Value.Description, p.Value.PriceText));
							}
						}
						else
						{
							sb.AppendLine( "NULL" );
						}
						sb.AppendLine( string.Empty );
						
						// The same report goes to both the running log and ProductInfoText, which
						// the upper text area shows.
						DebugStringBuilder.AppendLine( sb.ToString() );
						ProductInfoText = sb.ToString();
					}
					else if (result == Shop.eResult.FAILED)
					{
						string buf = "商品一覧の取得に失敗した！";
						DebugStringBuilder.AppendLine( buf );
						ProductInfoText = buf;
					}
				} );
			}
			

			// Buys bok.test0001 directly; FAILED and CANCEL are logged with different messages.
			if( GUI.Button(new Rect(10, 120, 100, 100), "ストア商品\nを購入") )
			{
				Shop.PurchaseManager.PurchaseStart( "bok.test0001",
					(result, purchase) =>
					{
						if (result == Shop.eResult.SUCCESS)
						{
							StringBuilder sb = new StringBuilder();
							
							sb.AppendLine( "購入商品:" );
							if( purchase != null )
							{
								sb.AppendLine( string.Format( "プロダクトID:{0}, レシート:{1}, トランザクションID:{2}, シグネチャ:{3}", purchase.ProductId, purchase.Receipt, purchase.TransactionId, purchase.Signature ) );
								// Kept so the consume button below can finish this purchase.
								PurchasedInfo = purchase;
							}
							else
							{
								sb.AppendLine( "NULL" );
								PurchasedInfo = null;
							}
							DebugStringBuilder.AppendLine( sb.ToString() );
						}
						else if (result == Shop.eResult.FAILED)
						{
							string buf = "商品の購入に失敗しました";
							DebugStringBuilder.AppendLine( buf );
						}
						else if (result == Shop.eResult.CANCEL)
						{
							string buf = "商品の購入をキャンセルしました";
							DebugStringBuilder.AppendLine( buf );
						}
					});
			}
			
			
			if( PurchasedInfo != null )
			{
				if( GUI.Button(new Rect(10, 230, 100, 100), "ストア商品\nを消費") )
				{
					Shop.PurchaseManager.PurchaseEnd( PurchasedInfo,
						(result, purchase) =>
						{
							if( result == Shop.eResult.SUCCESS )
							{
								StringBuilder sb = new StringBuilder();
							
								sb.AppendLine( "消費した商品:" );
								if( purchase != null )
								{
									sb.AppendLine( string.Format( "プロダクトID:{0}, レシート:{1}, トランザクションID:{2}, シグネチャ:{3}", purchase.ProductId, purchase.Receipt, purchase.TransactionId, purchase.Signature ) );
								}
								else
								{
									sb.AppendLine( "NULL" );
								}
								DebugStringBuilder.AppendLine(sb.ToString());
							}
							else if( result == Shop.eResult.FAILED )
							{
								string buf = "購入商品の消費に失敗しました";
								DebugStringBuilder.AppendLine( buf );
							}
					
							// Cleared whatever the result, so after a failed consume the button
							// disappears until another purchase succeeds.
							PurchasedInfo = null;
						});
				}
			}

			// Unlike the first button, this skips PurchaseManager.PurchaseEnd, consumes each
			// pending purchase by product ID through GoogleIAB.consumeProduct, and logs nothing.
			if( GUI.Button(new Rect(10, 340, 100, 100), "未処理トランザクションを消費") )
			{
				Shop.PurchaseManager.GetShopList( (result, purchases, products) =>
				{
					if (result == Shop.eResult.SUCCESS)
					{
						foreach( var p in purchases )
						{
							Prime31.GoogleIAB.consumeProduct( p.ProductId );
						}
					}
				} );
			}
		}
		else
		{
			GUI.TextArea(new Rect(10, 10, 100, 100), "課金のできない端末です。");
		}

		// These two text areas are drawn whether or not purchasing is enabled.
		GUI.TextArea( new Rect(10, 600, 400, 200), ProductInfoText);
		GUI.TextArea( new Rect(10, 900, 400, 200), DebugStringBuilder.ToString());
	}
}
