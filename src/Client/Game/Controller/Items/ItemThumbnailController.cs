/*
 * Resolves the sprite for items and products from loaded sprite sheets, and builds the short text
 * shown for a product. Initialize must run first: it requests every sheet, sets IsReady through
 * the ResourceManager load callback, loads the item and equipment masters and initializes
 * ProductController. The product getters look up the grouped product in ProductController and fall
 * back to the thumbnail of its first item. Item lookups choose a sheet by the item's type and take
 * the sprite by the item's thumbnail name, or by its id when that name is empty.
 */
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Model.Master;
using UnityEngine;

namespace Client.Game.Controller.Items
{
    public class ItemThumbnailController : GameSingleton<ItemThumbnailController>
    {
        /// <summary>
        /// Set only by the callback passed to ResourceManager.ResourcesLoaded; the getters assert
        /// on it but still run when it is false.
        /// </summary>
        public bool IsReady { get; private set; }
        bool initialized;

        enum ItemType
        {
            Gem,
            Coin,
            StartAbility,
            Ability,
            Chara,
            EquipmentHat,
            EquipmentNeck,
        }

        private const string productSheetPath = "Sprites/Thumbnail/thumbnailSheet";

        /// <summary>
        /// Maps the master item types that share the common thumbnail sheet. Any type missing here,
        /// such as Equipment, is resolved through EquipmentMaster in _GetThumbnailSheetName.
        /// </summary>
        private Dictionary<ItemModel.ItemType,ItemType> convertTypeDict = new Dictionary<ItemModel.ItemType,ItemType>()
        {
            {ItemModel.ItemType.Gem,ItemType.Gem},
            {ItemModel.ItemType.Coin,ItemType.Coin},
            {ItemModel.ItemType.StartAbility,ItemType.StartAbility},
            {ItemModel.ItemType.Ability,ItemType.Ability},
            {ItemModel.ItemType.Chara,ItemType.Chara},
        };

        /// <summary>
        /// Five types point at the same common sheet path, which is also productSheetPath; only the
        /// two equipment slots have their own sheets.
        /// </summary>
        private Dictionary<ItemType,string> spriteSheetPath = new Dictionary<ItemType,string>()
        {
            {ItemType.Gem,"Sprites/Thumbnail/thumbnailSheet"},
            {ItemType.Coin,"Sprites/Thumbnail/thumbnailSheet"},
            {ItemType.StartAbility,"Sprites/Thumbnail/thumbnailSheet"},
            {ItemType.Ability,"Sprites/Thumbnail/thumbnailSheet"},
            {ItemType.Chara,"Sprites/Thumbnail/thumbnailSheet"},
            {ItemType.EquipmentHat,"Sprites/Thumbnail/Equipment/EquipmentHatSheet"},
            {ItemType.EquipmentNeck,"Sprites/Thumbnail/Equipment/EquipmentNeckSheet"},
        };

        private ItemMaster itemMaster;
        private EquipmentMaster equipmentMaster;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Guards the sheet loads and ProductController.Initialize against running twice.
            if (initialized){return;}
            equipmentMaster = MasterManager.Instance.Get<EquipmentMaster>();

            foreach (var path in spriteSheetPath.Values)
            {
                if(string.IsNullOrEmpty(path)){continue;}
                // Called once per dictionary entry, so the shared common path is passed several
                // times.
                ResourceManager.Instance.LoadSpriteSheets(path);
            }
            ResourceManager.Instance.LoadSpriteSheets(productSheetPath);
            // Registered after every load request so that IsReady turns true only when
            // ResourceManager reports them loaded.
            ResourceManager.Instance.ResourcesLoaded(() => IsReady = true);

            itemMaster = MasterManager.Instance.Get<ItemMaster>();
            // The product getters below need ProductController's grouped products, so it is
            // initialized here.
            ProductController.Instance.Initialize();

            initialized = true;
        }

        /// <summary>
        /// アイテムに紐づいたサムネイルを取得
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public Sprite GetItemThumbnailByProductId(int productId)
        {
            // Reads master rows directly rather than ProductController's grouped products, and
            // does not assert IsReady.
            var master = MasterManager.Instance.Get<ProductMaster>();
            var list = master.GetList(productId);
            foreach (var model in list)
            {
                // The first row with a thumbnail wins; rows without one are skipped.
                if(string.IsNullOrEmpty(model.thumbnail)){continue;}
                // A product row's own thumbnail is in the product sheet, whatever its item is.
                return ResourceManager.Instance.GetSprite(productSheetPath,model.thumbnail);
            }

            // サムネイルがなければ紐づいてるアイテムのサムネイルを取得
            return GetItemThumbnail(list[0].itemId);
        }

        /// <summary>
        /// アイテムIDを指定してサムネイルを取得
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public Sprite GetItemThumbnail(int itemId)
        {
            Debug.AssertFormat(IsReady,"Resourceの読み込みが終了する前にItemThumbnailControllerが呼ばれました");

            var model = itemMaster.Get(itemId);
            if(model == null){
                Debug.LogWarningFormat("[ItemThumbnailController] itemId[{0}]がマスターにありません",itemId);
                return null;
            }

            // シートから名前で取る
            var sheetName = _GetThumbnailSheetName(model);
            var thumbnailName = model.thumbnail;
            if(string.IsNullOrEmpty(thumbnailName)){
                // With no thumbnail name the sprite is looked up by the id text, e.g. item 1203
                // uses sprite "1203".
                thumbnailName = itemId.ToString();
            }
            return ResourceManager.Instance.GetSprite(sheetName,thumbnailName);
        }

        string _GetThumbnailSheetName(Client.Game.Model.Master.ItemModel model)
        {
            // Gem, Coin, StartAbility, Ability and Chara resolve through the two dictionaries,
            // e.g. Coin to the common thumbnail sheet.
            if (convertTypeDict.ContainsKey(model.GetItemType()))
            {
                return spriteSheetPath[convertTypeDict[model.GetItemType()]];
            }
            
            // 装備
            var equipmetnModel = equipmentMaster.Get(model.id);
            if (equipmetnModel.equipmentType == "Hat")
            {
                return spriteSheetPath[ItemType.EquipmentHat];
            }
            else
            {
                // Any equipmentType other than exactly "Hat" uses the neck sheet.
                return spriteSheetPath[ItemType.EquipmentNeck];
            }
        }

        /// <summary>
        /// 商品IDからサムネイルを取得
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public Sprite GetProductThumbnail(int productId)
        {
            Debug.AssertFormat(IsReady, "Resourceの読み込みが終了する前にItemThumbnailControllerが呼ばれました");

            // Gets the product grouped by ProductController.Initialize, which holds every row with
            // this id.
            var model = ProductController.Instance.Get(productId);
            if (model == null)
            {
                Debug.LogWarningFormat("[ItemThumbnailController] productId[{0}]がマスターにありません", productId);
                return null;
            }
            var thumbnailName = model.thumbnail;
            if (string.IsNullOrEmpty(thumbnailName))
            {
                // With no product thumbnail the first item's thumbnail is used, resolved through
                // its own type's sheet.
                return GetItemThumbnail(model.itemDataList[0].itemId);
            }
            return ResourceManager.Instance.GetSprite(productSheetPath, thumbnailName);
        }

        /// <summary>
        /// 商品IDを指定してテキストを取得
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public string GetProductThumbnailText(int productId)
        {
            Debug.AssertFormat(IsReady,"Resourceの読み込みが終了する前にItemThumbnailControllerが呼ばれました");
            var model = ProductController.Instance.Get(productId);
            if(model == null){
                Debug.LogWarningFormat("[ItemThumbnailController] productId[{0}]がマスターにありません",productId);
                return string.Empty;
            }

            // Only the first item of the product is described; other items in itemDataList are
            // ignored.
            var itemModle = MasterManager.Instance.Get<ItemMaster>().Get(model.itemDataList[0].itemId);

            if (itemModle == null)
            {
                return string.Empty;
            }

            if (model.itemDataList[0].count == 1)
            {
                return itemModle.name;
            }
            // Joins name and count with no spaces, e.g. name "Coin" and count 500 give "Coinx500".
            return string.Format("{0}x{1}",itemModle.name,model.itemDataList[0].count);
        }
    }
}
