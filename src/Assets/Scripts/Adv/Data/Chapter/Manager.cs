using System;
using System.Collections.Generic;

namespace Adv
{
	namespace Data
	{
		namespace Chapter
		{
			/// <summary>
			/// Manager.
			/// </summary>
			public class Manager
			{
				/// <summary>
				/// The data.
				/// </summary>
				ChapterData data = new ChapterData();

				/// <summary>
				/// ダーティフラグ(保存するか)
				/// </summary>
				private bool bDirty = false;


				/// <summary>
				/// Constructor
				/// </summary>
				public Manager()
				{

				}


				/// <summary>
				/// 背景情報
				/// </summary>
				/// <value>The background data.</value>
				public Bg BgData
				{
					get
					{
						return this.data.bg;
					}
				}

				/// <summary>
				/// キャラ情報
				/// </summary>
				/// <value>The character data.</value>
				public Character CharacterData
				{
					get
					{
						return this.data.character;
					}
				}

				/// <summary>
				/// サウンド情報
				/// </summary>
				/// <value>The sound data.</value>
				public Sound SoundData
				{
					get
					{
						return this.data.sound;
					}
				}

				/// <summary>
				/// 表示パラメータ
				/// </summary>
				/// <value>The parameter data.</value>
				public Chapter.DispParameter ParameterData
				{
					get
					{
						return this.data.parameter;
					}
				}

				/// <summary>
				/// SNS
				/// </summary>
				/// <value>The sns data.</value>
				public Sns SnsData
				{
					get
					{
						return this.data.sns;
					}
				}

				/// <summary>
				/// ディレクション
				/// </summary>
				/// <value>The direction data.</value>
				public Direction DirectionData
				{
					get
					{
						return this.data.direction;
					}
				}

				/// <summary>
				/// メッセージ
				/// </summary>
				/// <value>The message data.</value>
				public Chapter.Message MessageData
				{
					get
					{
						return this.data.message;
					}
				}

				/// <summary>
				/// 選択肢
				/// </summary>
				public Chapter.Select SelectData
				{
					get
					{
						return this.data.select;
					}
				}

				/// <summary>
				/// 現在のスクリプトID
				/// </summary>
				public int CurrentScriptId
				{
					get
					{
						return this.data.currentScriptId;
					}
					set
					{
						this.data.currentScriptId = value;
					}
				}

				/// <summary>
				/// データ作成時点のバージョン
				/// </summary>
				public int ChapterVersion
				{
					get
					{
						return this.data.chapterVersion;
					}
					set
					{
						this.data.chapterVersion = value;
					}
				}

				/// <summary>
				/// 選ばれた選択肢のIDリスト
				/// </summary>
				public List<int> ChoicedWordIds
				{
					get
					{
						return this.data.choicedWordIds;
					}
				}

				/// <summary>
				/// Load the specified chapterCode.
				/// </summary>
				/// <param name="chapterCode">Chapter code.</param>
				public bool Load( string chapterCode )
				{
					// The file name is the MD5 hash of "chapter_data_" plus the chapter code.
					// DeleteFile builds it the same way, so both must change together or the wrong
					// file is deleted.
					this.data.FileName = Crypt.MD5.Hash( "chapter_data_" + chapterCode );

					return this.data.Load();
				}

				/// <summary>
				/// Save this instance.
				/// </summary>
				public void Save()
				{
					// Writes only after SetCache has marked a change. The flag is cleared first,
					// so a second Save with no new SetCache writes nothing.
					if( this.bDirty == true )
					{
						this.bDirty = false;
						this.data.Save();
					}
				}

				/// <summary>
				/// 変更点をキャッシュする
				/// </summary>
				public void SetCache()
				{
					// Save does nothing until this runs.
					this.data.SetCache();
					this.bDirty = true;
				}

				/// <summary>
				/// Clear this instance.
				/// </summary>
				public void Clear()
				{
					// Keeps the file name across the reset so a later Save goes to the same file.
					// Clear does not mark the data dirty, so a SetCache is still needed before
					// Save writes.
					var fileName = this.data.FileName;
					this.data = new ChapterData();
					this.data.FileName = fileName;
				}

				/// <summary>
				/// Deletes the file.
				/// </summary>
				/// <param name="chapterCode">Chapter code.</param>
				public void DeleteFile( string chapterCode )
				{
					this.data.FileName = Crypt.MD5.Hash( "chapter_data_" + chapterCode );
					this.data.Delete();
				}
			}

			/// <summary>
			/// メッセージ
			/// </summary>
			[Serializable]
			public class Message
			{
				/// <summary>
				/// 最後のソース
				/// </summary>
				public int lastCommandId;

				/// <summary>
				/// 最後に喋ったキャラ
				/// </summary>
				public Adv.Character.DisplayPos lastCharaPos;
			}

			/// <summary>
			/// 表示パラメータ
			/// </summary>
			[Serializable]
			public class DispParameter
			{

				/// <summary>
				/// Fixed number of display slots; Get returns null for any index outside 0 to
				/// DataNum - 1.
				/// </summary>
				public const int DataNum = 2;

				[UnityEngine.SerializeField]
				private Data[] data = new Data[DataNum];

				/// <summary>
				/// データ取得（なければ作成する）
				/// </summary>
				public Data Get( int index )
				{
					if( index < 0 || index >= DataNum )
					{
						return null;
					}

					// Rebuilds a missing array so the lookup below can index it.
					if( this.data == null )
					{
						this.data = new Data[DataNum];
					}

					Data val = this.data[index];
					if( val == null )
					{
						val = new Data();
						this.data[index] = val;
					}

					return val;
				}

				/// <summary>
				/// 表示しているキャラのコードを全て取得する
				/// </summary>
				public string[] GetCodes()
				{
					string[] codes = new string[DataNum];
					
					if( this.data != null)
					{
						for( int i=0; i<DataNum; i++ )
						{
							// Unused slots yield an empty string; if the whole array is null,
							// every entry stays null.
							codes[i] = this.data[i] == null ? string.Empty : this.data[i].code;
						}
					}

					return codes;
				}

				/// <summary>
				/// 指定のキャラが表示されているかどうか
				/// </summary>
				public bool IsDisp( string code )
				{
					return Array.Find( this.data, 
						a =>
						{
							return ( a != null && a.code == code );
						} )
						!= null;
				}

				/// <summary>
				/// 指定のキャラのインデックスを取得する
				/// </summary>
				/// <param name="code">キャラの種類</param>
				public int GetIndex( string code )
				{
					// Returns the first slot showing the code, or -1 if none does.
					for( int i=0; i<DataNum; i++ )
					{
						if( this.data[i] != null && this.data[i].code == code )
						{
							return i;
						}
					}

					return -1;
				}

				/// <summary>
				/// 表示パラメータ
				/// </summary>
              	[Serializable]
				public class Data
				{
					public string code;
				}

			}


			/// <summary>
			/// 選択肢データ
			/// </summary>
			[Serializable]
			public class Select
			{
				public List<Data> datas = new List<Data>();

				public Data GetOrCreate( int choiceNumber )
				{
					// Keeps one entry per choice number, adding it on first request.
					Data data = this.datas.Find( a => a.ChoiceNumber == choiceNumber );
					if( data == null )
					{
						data = new Data();
						data.ChoiceNumber = choiceNumber;
						this.datas.Add( data );
					}
					return data;
				}

				/// <summary>
				/// データ
				/// </summary>
				[Serializable]
				public class Data
				{
					/// <summary>
					/// 全て選択済だったらそのまま進む設定か
					/// </summary>
					public bool IsNeedAllSelect;
					/// <summary>
					/// 選択肢番号
					/// </summary>
					public int ChoiceNumber;

					/// <summary>
					/// 選択数
					/// </summary>
					[UnityEngine.SerializeField]
					private List<int> selectCmdIds = new List<int>();
					/// <summary>
					/// 選択済みのコマンドID
					/// </summary>
					[UnityEngine.SerializeField]
					private List<int> selectedCmdIds = new List<int>();

					/// <summary>
					/// すでに全て選択済みか
					/// </summary>
					public bool IsAllSelected
					{
						get
						{
							// When all choices need not be picked, the set always counts as
							// finished.
							if(!this.IsNeedAllSelect) return true;

							// True only if every offered command ID has been picked; an empty
							// offered list also gives true.
							foreach( var si in this.selectCmdIds )
							{
								if( !this.selectedCmdIds.Contains( si ) )
								{
									return false;
								}
							}
							return true;
						}
					}

					/// <summary>
					/// 選択するをセットする
					/// </summary>
					/// <param name="info"></param>
					public void SetSelectId( SelectInfo info )
					{
						// Replaces the offered IDs but keeps the picked ones, so earlier picks
						// still count toward IsAllSelected.
						this.selectCmdIds.Clear();
						foreach( var dat in info.Datas )
						{
							this.selectCmdIds.Add( dat.cmd.CommandId );
						}
					}
					
					/// <summary>
					/// 選択したIDを登録
					/// </summary>
					/// <param name="id"></param>
					public void Add( int id )
					{
						// Ignores an ID already recorded, so each pick is stored once.
						if( this.selectedCmdIds.Contains( id ) ) return;

						this.selectedCmdIds.Add( id );
					}
				}
			}
		}
	}
}
