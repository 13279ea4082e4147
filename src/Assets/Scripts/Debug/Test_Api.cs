/*
 * Builds a debug screen for calling web APIs by hand. Start fills one dropdown with the server
 * kinds and another with every class in the Network.Api namespace that derives directly from
 * Network.Api.Base. Choosing an API rebuilds the scroll list with one labelled input row per field
 * of that API's Post object. Typed values are written into the shared currentPost and also saved
 * by field name in lastPostValue, so a later API with a field of the same name starts pre-filled.
 * The call button makes a fresh API instance, copies currentPost's fields into its Post, sends it
 * and logs the result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Network;
using Network.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Api テスト
/// </summary>
public class Test_Api : BehaviourBase
{
	/// <summary>
	/// サーバー選択ドロップダウン
	/// </summary>
	[SerializeField, ObjectSet("Dropdown_Server")]
	private Dropdown dropDownServer;

	/// <summary>
	/// API選択ドロップダウン
	/// </summary>
	[SerializeField, ObjectSet("Dropdown_Api")]
	private Dropdown dropDownApi;

	/// <summary>
	/// Apiを送信するボタン
	/// </summary>
	[SerializeField, ObjectSet("Button_Call")]
	private Button buttonCall;

	/// <summary>
	/// ポストアイテムの親
	/// </summary>
	[SerializeField, ObjectSet("Scroll View/Viewport/Content")]
	private Transform transScrollViewContent;

	/// <summary>
	/// ポストアイテムのプレハブ
	/// </summary>
	[SerializeField, ObjectSet("PostItem")]
	private GameObject goPostItem;

	/// <summary>
	/// Start
	/// </summary>
	void Start ()
	{
		// サーバーをドロップダウンに登録
		List<Dropdown.OptionData> serverOptions = new List<Dropdown.OptionData>();
		foreach (string serverName in Enum.GetNames(typeof(ServerConfig.ServerKind)))
		{
			serverOptions.Add(new Dropdown.OptionData(serverName));
		}
		dropDownServer.AddOptions(serverOptions);
		// The dropdown index is cast to and from ServerKind, so this only lines up while the enum
		// values run 0, 1, 2 … in declaration order.
		dropDownServer.value = (int)ServerConfig.Kind;	// 初期値セット
		// オプション変更時の処理をセット
		dropDownServer.onValueChanged.AddListener(
			(index) =>
			{
				// 選択したサーバーのURLをセット
				ServerConfig.SetDefaultApiUrl((ServerConfig.ServerKind)index);
			}
		);

		// 最後に選択した値を保持する
		Dictionary<string, object> lastPostValue = new Dictionary<string, object>();

		// 全ての WebApi クラスを取得し、ドロップダウンに登録
		Dictionary<string, Type> apiTypes = new Dictionary<string, Type>();
		// Placeholder only; the Invoke call near the end of Start replaces it with the first
		// listed API's Post before any row can be edited.
		Network.Api.Base.PostBase currentPost = new Network.Api.Base.PostBase();	// 現在選択中の PostBase
		List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
		var asm = Assembly.GetExecutingAssembly();
		Type[] types = asm.GetTypes();
		// The BaseType equality check accepts only direct subclasses of Base; deeper subclasses
		// are not listed.
		foreach (Type type in types)
		{
			// Network.Api 直下の <see cref="Network.Api.Base"/> を継承しているクラスのみ対象
			if (type.Namespace == "Network.Api" && type.BaseType == typeof(Network.Api.Base))
			{
				options.Add(new Dropdown.OptionData(type.Name));
				apiTypes.Add(type.Name, type);
			}
		}
		dropDownApi.AddOptions(options);
		// オプション変更時の処理をセット
		dropDownApi.onValueChanged.AddListener(
			(index) =>
			{
				// 現在のテキストから、出力するAPIを取得する
				string text = dropDownApi.options[index].text;
				// Activator.CreateInstance needs a public parameterless constructor on each listed
				// API type.
				Network.Api.Base api = Activator.CreateInstance(apiTypes[text]) as Network.Api.Base;
				currentPost = api.Post;

				// 今あるPOST表示を全て削除する
				for (int i = 0; i < transScrollViewContent.childCount; i++)
				{
					// Destroy is deferred to the end of the frame, so childCount does not shrink
					// inside this loop and every existing row is visited.
					Transform child = transScrollViewContent.GetChild(i);
					Destroy(child.gameObject);
				}

				// POST をフィールド分表示する
				foreach (FieldInfo field in currentPost.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{
					// The template object may be inactive, so each clone is activated; SetParent
					// with false keeps the template's local layout.
					GameObject postItem = GameObject.Instantiate(goPostItem);
					postItem.gameObject.SetActive(true);
					postItem.transform.SetParent(transScrollViewContent, false);
					foreach (Text item in postItem.GetComponentsInChildren<Text>(true))
					{
						if (item.name == "Label")
						{
							item.text = field.Name;
						}
					}
					foreach (InputField item in postItem.GetComponentsInChildren<InputField>(true))
					{
						// 最後に選択した値をセットする
						if (lastPostValue.ContainsKey(field.Name))
						{
							// Pre-fills the row and writes the remembered value into the new Post
							// object, so the call button also sends it.
							item.text = lastPostValue[field.Name].ToString();
							field.SetValue(currentPost, lastPostValue[field.Name]);
						}

						// 中身が変更時に値を保持する
						item.onValueChanged.AddListener(
							(val) =>
							{
								// Only string and int fields take input. For an int field, text
								// such as "12a" fails to parse and the previous value stays.
								if (field.FieldType == typeof(string))
								{
									field.SetValue(currentPost, val);
								}
								else if (field.FieldType == typeof(int))
								{
									int value = 0;
									if (int.TryParse(val, out value))
									{
										field.SetValue(currentPost, value);
									}
								}
								// Saves whatever the field now holds, including an unchanged value
								// after a failed parse.
								lastPostValue[field.Name] = field.GetValue(currentPost);
							}
						);
					}
				}
			}
		);
		// Runs the selection handler by hand so the rows for the initially selected API appear
		// without the user touching the dropdown.
		dropDownApi.onValueChanged.Invoke(dropDownApi.value);	// 初期値の POST を表示する

		// API送信
		buttonCall.onClick.AddListener(
			() =>
			{
				// 現在のテキストから、出力するAPIを取得する
				string text = dropDownApi.options[dropDownApi.value].text;
				// A new instance per click keeps requests apart. Its Post has the same type as
				// currentPost, so each FieldInfo can be read from one and written to the other.
				Network.Api.Base api = Activator.CreateInstance(apiTypes[text]) as Network.Api.Base;
				Network.Api.Base.PostBase post = api.Post;

				// 値をセットする
				foreach (FieldInfo field in post.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{
					object value = field.GetValue(currentPost);
					field.SetValue(post, value);
				}

				// 送信
				api.Send();

				// フィニッシュ処理登録
				api.OnRequestFinish = (_) =>
				{ 
					// Logs the API path, the error and the response serialized with JsonUtility.
					Debug.Log(api.ApiPath + " " + api.Error + " " + JsonUtility.ToJson(api.Response));
				};
			}
		);
	}
}
