// App 的 web 服务 (.asmx) 的小型可用替代 (replacement of the app's web services) 的一部分。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace AldeRo.Server
{
    /// <summary>
    /// 供应: CuiUserSupplier.asmx (报价), CuiMaterial.asmx (材料), CuiUserAgent.asmx (钢厂、户头、料型),
    /// 以及这些页面用到的 CuiChat 关注
    /// </summary>
    public partial class Services
    {
        List<JsonObject> Businesses => store.Table("Businesses");
        List<JsonObject> BusinessPrices => store.Table("BusinessPrices");
        List<JsonObject> Materials => store.Table("Materials");
        List<JsonObject> AgentFactories => store.Table("AgentFactories");
        List<JsonObject> AgentKinds => store.Table("AgentKinds");
        List<JsonObject> Follows => store.Table("Follows");
        List<JsonObject> GroupMsgs => store.Table("GroupMsgs");

        static string NewGuid() => Guid.NewGuid().ToString("N");

        static JsonObject Row(string[] names, string[] v, int from = 0)
        {
            var row = new JsonObject { ["Guid"] = NewGuid(), ["Time"] = Store.Now() };
            for (int f = 0; f < names.Length; f++)
            {
                row[names[f]] = v[from + f];
            }
            return row;
        }

        /// <summary>按 Guid 给一行的计数加一</summary>
        static string Increment(List<JsonObject> table, string guid, string field)
        {
            var row = table.FirstOrDefault(r => (string)r["Guid"] == guid);
            if (row == null)
            {
                return "cuinothing";
            }
            row[field] = (int.Parse((string)row[field]) + 1).ToString();
            return "cuiok";
        }

        void RegisterSupply()
        {
            Methods["CuiUserSupplier.InsertBusiness"] = InsertBusiness;
            Methods["CuiUserSupplier.InsertChatBusinessMsg"] = v => GroupMsg("business", v.ElementAtOrDefault(0), Businesses.LastOrDefault(b => (string)b["UserName"] == v.ElementAtOrDefault(0)), null);
            Methods["CuiUserSupplier.UpdateBusinessLike"] = v => v.Length < 1 ? "cuivalueerror" : Increment(Businesses, v[0], "Like");
            Methods["CuiUserSupplier.UpdateBusinessPrice"] = UpdateBusinessPrice;
            Methods["CuiUserSupplier.BusinessGetPriceUserInfo"] = BusinessGetPriceUserInfo;
            Methods["CuiMaterial.InsertMaterial"] = InsertMaterial;
            Methods["CuiMaterial.InsertChatMaterialMsg"] = v => v.Length < 2 ? "cuivalueerror" : GroupMsg("material", v[0], Materials.LastOrDefault(m => (string)m["UserName"] == v[0] && (string)m["FactoryName"] == v[1]), v[1]);
            Methods["CuiMaterial.UpdateMaterialLike"] = v => v.Length < 1 ? "cuivalueerror" : Increment(Materials, v[0], "Like");
            Methods["CuiMaterial.GetAgentFactory"] = v => v.Length < 1 ? "cuivalueerror" : List(AgentFactories.Where(f => (string)f["UserName"] == v[0]));
            Methods["CuiMaterial.GetAgentKind"] = v => v.Length < 2 ? "cuivalueerror" : List(AgentKinds.Where(k => (string)k["UserName"] == v[0] && (string)k["FactoryName"] == v[1]));
            Methods["CuiUserAgent.GetAgentFactory"] = Methods["CuiMaterial.GetAgentFactory"];
            Methods["CuiUserAgent.CheckMyFactoryIsUpdate"] = v => v.Length < 1 ? "cuivalueerror" : List(AgentFactories.Where(f => (string)f["UserName"] == v[0] && (string)f["IsUpdate"] == "1"));
            Methods["CuiUserAgent.DelAgentFactory"] = DelAgentFactory;
            Methods["CuiUserAgent.SearchFactory"] = v => v.Length < 1 || v[0].Trim() == "" ? "cuivalueerror" : List(store.Factories.Where(f => ((string)f["FactoryName"]).Contains(v[0].Trim())));
            Methods["CuiUserAgent.GetSupplierFactory"] = GetSupplierFactory;
            Methods["CuiUserAgent.GetSupplierAgent"] = v => v.Length < 1 ? "cuivalueerror" : List(AgentFactories.Where(f => (string)f["FactoryName"] == v[0]).Select(AgentView));
            Methods["CuiUserAgent.GetSupplierAgentKind"] = v => v.Length < 3 ? "cuivalueerror" : List(AgentKinds.Where(k => (string)k["UserName"] == v[1] && (string)k["FactoryName"] == v[2]));
            Methods["CuiUserAgent.GetSupplierCuiMaterial"] = GetSupplierCuiMaterial;
            Methods["CuiUserAgent.GetFactoryCenterB"] = Methods["CuiMaterial.GetAgentKind"];
            Methods["CuiUserAgent.DoFactoryCenterB"] = DoFactoryCenterB;
            Methods["CuiUserAgent.DelFactoryCenterBList"] = v => v.Length < 3 ? "cuivalueerror" : Remove(AgentKinds, AgentKinds.FirstOrDefault(k => (string)k["Guid"] == v[1] && (string)k["UserName"] == v[0]));
            Methods["CuiChat.DoLikeUser"] = DoLikeUser;
            Methods["CuiChat.SelectLikeUser"] = v => v.Length < 3 ? "cuivalueerror" : Follows.Any(f => (string)f["UserName"] == v[0] && (string)f["AgentUserName"] == v[1] && (string)f["FactoryName"] == v[2]) ? "1" : "0";
        }

        //[手机号, 状态(0-6), 名称, 品名, 省, 市, 区, 地区, 地址, 简址] → 发布报价
        string InsertBusiness(string[] v)
        {
            if (v.Length < 10 || store.User(v[0]) == null || !int.TryParse(v[1], out var status) || status < 0 || status > 6)
            {
                return "cuivalueerror";
            }
            var row = Row(new[] { "UserName", "Status", "BusinessName", "ProdName", "Province", "City", "District", "BusinessMsg", "Address", "SimpleAddress" }, v);
            row["Like"] = "0";
            Businesses.Add(row);
            return "cuiok";
        }

        //[报价Guid, 手机号, 价格] → 给报价出价
        string UpdateBusinessPrice(string[] v)
        {
            if (v.Length < 3 || store.User(v[1]) == null || !double.TryParse(v[2], out var price) || price <= 0)
            {
                return "cuivalueerror";
            }
            if (!Businesses.Any(b => (string)b["Guid"] == v[0]))
            {
                return "cuinothing";
            }
            BusinessPrices.RemoveAll(p => (string)p["BusinessGuid"] == v[0] && (string)p["UserName"] == v[1]);
            BusinessPrices.Add(Row(new[] { "BusinessGuid", "UserName", "Price" }, v));
            return "cuiok";
        }

        //报价Guid → 出价用户的资料和价格
        string BusinessGetPriceUserInfo(string[] v)
        {
            if (v.Length < 1)
            {
                return "cuivalueerror";
            }
            return List(BusinessPrices.Where(p => (string)p["BusinessGuid"] == v[0]).Select(p =>
            {
                var user = store.User((string)p["UserName"]);
                return new JsonObject
                {
                    ["UserName"] = (string)p["UserName"],
                    ["NickName"] = (string)user?["NickName"],
                    ["Avatar"] = (string)user?["Avatar"],
                    ["CallPhone"] = (string)user?["CallPhone"],
                    ["Price"] = (string)p["Price"],
                    ["Time"] = (string)p["Time"],
                };
            }));
        }

        //[手机号, 料型Guid, 钢厂, 规格说明, 数量, 库存地] → 发布材料
        string InsertMaterial(string[] v)
        {
            if (v.Length < 6 || store.User(v[0]) == null)
            {
                return "cuivalueerror";
            }
            if (!AgentKinds.Any(k => (string)k["Guid"] == v[1]))
            {
                return "cuino";
            }
            var row = Row(new[] { "UserName", "AgentKindGuid", "FactoryName", "Level", "FansCount", "Store" }, v);
            row["Like"] = "0";
            Materials.Add(row);
            return "cuiok";
        }

        //群聊消息: 发布者关注的群 (钢厂) 里的一条消息
        string GroupMsg(string kind, string user, JsonObject about, string factory)
        {
            if (user == null || store.User(user) == null || about == null)
            {
                return "cuino";
            }
            GroupMsgs.Add(new JsonObject
            {
                ["Guid"] = NewGuid(),
                ["Kind"] = kind,
                ["UserName"] = user,
                ["FactoryName"] = factory ?? "",
                ["AboutGuid"] = (string)about["Guid"],
                ["Time"] = Store.Now(),
            });
            return "cuiok";
        }

        //[手机号, Guid, 钢厂] → 删除我维护的钢厂 (认证钢厂不能删)
        string DelAgentFactory(string[] v)
        {
            if (v.Length < 3)
            {
                return "cuivalueerror";
            }
            var row = AgentFactories.FirstOrDefault(f => (string)f["Guid"] == v[1] && (string)f["UserName"] == v[0]);
            if (row == null || (string)row["IsSuper"] == "1")
            {
                return "cuino";
            }
            AgentFactories.Remove(row);
            AgentKinds.RemoveAll(k => (string)k["UserName"] == v[0] && (string)k["FactoryName"] == v[2]);
            return "cuiok";
        }

        //户头 (代理) 和他维护的钢厂
        JsonObject AgentView(JsonObject agentFactory)
        {
            var user = store.User((string)agentFactory["UserName"]);
            return new JsonObject
            {
                ["Guid"] = (string)agentFactory["Guid"],
                ["FactoryName"] = (string)agentFactory["FactoryName"],
                ["AgentUserName"] = (string)agentFactory["UserName"],
                ["Avatar"] = (string)user?["Avatar"],
                ["NickName"] = (string)user?["NickName"],
                ["CallPhone"] = (string)user?["CallPhone"],
                ["ControlTime"] = (string)agentFactory["ControlTime"],
                ["IsSuper"] = (string)agentFactory["IsSuper"],
                ["IsAccount"] = user != null && DateTime.Parse((string)user["VipTime"]) >= DateTime.Now ? "1" : "0",
            };
        }

        //[手机号, 地区] → 地区的钢厂 (地区为空或 "0": 全部), 带户头数
        string GetSupplierFactory(string[] v)
        {
            if (v.Length < 2)
            {
                return "cuivalueerror";
            }
            var area = v[1].Trim() == "0" ? "" : v[1].Trim();
            return List(store.Factories.Where(f => ((string)f["Area"]).Contains(area)).Select(f =>
            {
                var copy = f.DeepClone().AsObject();
                copy["AgentCount"] = AgentFactories.Count(a => (string)a["FactoryName"] == (string)f["FactoryName"]).ToString();
                return copy;
            }));
        }

        //[手机号, 类型, 户头, 钢厂, 料型Guid] → 料型下的材料: 类型 "0" 有库存的, 其他 没有库存的
        string GetSupplierCuiMaterial(string[] v)
        {
            if (v.Length < 5)
            {
                return "cuivalueerror";
            }
            return List(Materials.Where(m => (string)m["UserName"] == v[2] && (string)m["FactoryName"] == v[3] && (string)m["AgentKindGuid"] == v[4]
                && (v[1] == "0") == ((string)m["FansCount"] != "0")));
        }

        //[手机号, 钢厂, 调价时间, 料型 ("#" 分行, "," 分列), 操作 ("0" 新增, 其他 改为这份), 涨跌] → 维护料型, 钢厂记为有更新
        string DoFactoryCenterB(string[] v)
        {
            if (v.Length < 6 || store.User(v[0]) == null || v[3].Trim() == "")
            {
                return "cuivalueerror";
            }
            if (!store.Factories.Any(f => (string)f["FactoryName"] == v[1]))
            {
                return "cuino";
            }
            var factory = AgentFactories.FirstOrDefault(f => (string)f["UserName"] == v[0] && (string)f["FactoryName"] == v[1]);
            if (factory == null)
            {
                factory = new JsonObject { ["Guid"] = NewGuid(), ["UserName"] = v[0], ["FactoryName"] = v[1], ["IsSuper"] = "0", ["ControlTime"] = Store.Now() };
                AgentFactories.Add(factory);
            }
            factory["ChangeTime"] = v[2];
            factory["Grow"] = v[5];
            factory["IsUpdate"] = "1";
            if (v[4] != "0")
            {
                AgentKinds.RemoveAll(k => (string)k["UserName"] == v[0] && (string)k["FactoryName"] == v[1]);
            }
            foreach (var line in v[3].Split('#'))
            {
                AgentKinds.Add(new JsonObject
                {
                    ["Guid"] = NewGuid(),
                    ["UserName"] = v[0],
                    ["FactoryName"] = v[1],
                    ["AgentKind"] = line.Split(',')[0],
                    ["Row"] = line,
                    ["ChangeTime"] = v[2],
                    ["Time"] = Store.Now(),
                });
            }
            return "cuiok";
        }

        //[我, 户头, 钢厂] → 关注户头 (入群)
        string DoLikeUser(string[] v)
        {
            if (v.Length < 3 || store.User(v[0]) == null || store.User(v[1]) == null)
            {
                return "cuivalueerror";
            }
            if (!Follows.Any(f => (string)f["UserName"] == v[0] && (string)f["AgentUserName"] == v[1] && (string)f["FactoryName"] == v[2]))
            {
                Follows.Add(new JsonObject { ["UserName"] = v[0], ["AgentUserName"] = v[1], ["FactoryName"] = v[2], ["Time"] = Store.Now() });
            }
            return "cuiok";
        }
    }
}
