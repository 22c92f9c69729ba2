/*
 * Describes one kind of unit read from JSON: its resource costs, build points, weightings against
 * the other unit kinds, strength values, and a UnitStats copy of its battle figures. Type turns
 * the enum into a short string key. RecruitmentTime scales build points by the configured
 * milliseconds per build point. CompareTo orders specs by build points, which UnitComparer relies
 * on. Worker and stone costs are always zero for units.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model
{
    public class UnitSpec : ICostQuery, IComparable
    {
        /// <summary>
        /// FromJson casts the JSON type integer straight to this enum, so the declaration order
        /// fixes the mapping, with 0 as INFANTRY through 5 as WAGON; moving a member changes how
        /// existing data is read.
        /// </summary>
        public enum UnitType
        {
            INFANTRY, RANGED, CAVALRY, MONSTER, MONSTER_HUNTER, WAGON
        }

        private UnitType _type;

        private UnitSpec(int id, UnitType type, int rangedWeight, int cavalryWeight, int infantryWeight, int monsterWeighting, int monsterHunterWeighting,
            int attack, int armour, int timberCost, int silverCost, int oreCost, int foodCost, 
            int buildPoints, float speed, int carryingCapacity, int armyPoints, int equipmentPoints)
        {
            Id = id;
            _type = type;
            TimberCost = timberCost;
            SilverCost = silverCost;
            OreCost = oreCost;
            FoodCost = foodCost;
            WorkerCost = 0;
            StoneCost = 0;
            BuildPoints = buildPoints;
            RangeWeighting = rangedWeight;
            CavalryWeighting = cavalryWeight;
            InfantryWeighting = infantryWeight;
            MonsterWeighting = monsterWeighting;
            MonsterHunterWeighting = monsterHunterWeighting;

            // BattleStats carries attack, armour, speed, carry and size, with size taken from the
            // army points; speed is truncated to an int here, so 1.9 becomes 1.
            BattleStats = new UnitStats();
            BattleStats.Attack = System.Convert.ToInt32(attack);
            BattleStats.Armour = System.Convert.ToInt32(armour);
            BattleStats.Speed = (int)speed;
            BattleStats.Carry = System.Convert.ToInt32(carryingCapacity);
            BattleStats.Size = armyPoints;
            
            ArmyPoints = armyPoints;
            EquipmentPoints = equipmentPoints;
            
        }

        public int Id { get; protected set; }
        /// <summary>
        /// Any value outside the declared members, such as an unlisted integer cast from JSON,
        /// returns an empty string.
        /// </summary>
        public string Type
        {
            get
            {
                switch (_type)
                {
                         case UnitType.INFANTRY: 
                             return "inf";
                         case UnitType.RANGED: 
                             return "range";
                         case UnitType.CAVALRY: 
                             return "cavalry";
                         case UnitType.MONSTER: 
                             return "monster";
                         case UnitType.MONSTER_HUNTER: 
                             return "monster_hunter";
                         case UnitType.WAGON:
                             return "wagon";
                    default:
                        return "";    
                }
            }
        }

        public UnitType EnumType
        {
            get { return _type;  }
        }
        public int TimberCost { get; protected set; }
        public int SilverCost { get; protected set; }
        public int StoneCost { get; protected set; }
        public int OreCost { get; protected set; }
        public int FoodCost { get; protected set; }
        protected int WorkerCost { set; get; }
        public int BuildPoints {get; protected set; }
        
        public int RangeWeighting {get; protected set; }
        public int CavalryWeighting {get; protected set; }
        public int InfantryWeighting {get; protected set; }
        public int MonsterWeighting {get; protected set; }
        protected int MonsterHunterWeighting {get; set; }
        public UnitStats BattleStats { get; private set; }
        

        public int ArmyPoints {get; protected set; }
        /// <summary>
        /// BuildPoints is widened to long before the multiplication, so the product is computed in
        /// 64 bits; 3000 build points at 1000 ms each gives 3,000,000 ms.
        /// </summary>
        public long RecruitmentTime 
        {
            get
            {
                return (long)BuildPoints * KotrContext.Instance.Model.StaticModel.Config.MsPerBuildPoint;
            }
        }

        public int EquipmentPoints { get; protected set; }
        
        public int InfantryStrength {get; protected set;}
        public int RangedStrength { get; protected set;}
        public int CavalryStrength { get; protected set;}
        public int MonsterStrength { get; protected set;}


        /// <summary>
        /// Returns a positive value when this spec has more build points and a negative one when it
        /// has fewer; the argument is cast to UnitSpec, so any other type throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object spec)
        {
            return (this.BuildPoints) - ((UnitSpec)spec).BuildPoints;
        }

        public static UnitSpec FromJson(JsonNode json)
        {
            int id              = (int)json["id"].i;
            var type            = (UnitType)json["type"].i;
            
            // Most figures are read as numbers and cast to int, which truncates, so 2.7 becomes 2.
            int rangeWeight     = (int)json["range_weighting"].n;
            int cavalryWeight     = (int)json["cavalry_weighting"].n;
            int infantryWeighting = (int)json["infantry_weighting"].n;
            int monsterWeight     = (int)json["monster_weighting"].n;
            int monsterHunterWeight = (int)json["monster_hunter_weighting"].n;
            int attack           = (int)json["attack"].n;
            int health           = (int)json["hit_points"].n;
            int woodCost         = (int)json["wood_cost"].n;
            int silverCost       = (int)json["silver_cost"].n;
            int oreCost          = (int)json["ore_cost"].n;
            int foodCost         = (int)json["food_cost"].n;
            int buildPoints      = (int)json["build_points"].n;
            float speed          = (float)json["speed"].n;
            int carryingCapacity = json["carrying_capacity"].i;
            int armyPoints       =  json["army_points"].i;
            int equipmentPoints  =  json["equipment_points"].i;
            
            
            return new UnitSpec (id, type, 
                rangeWeight, cavalryWeight, infantryWeighting, monsterWeight, monsterHunterWeight, 
                attack, health, 
                woodCost, silverCost, oreCost, foodCost, buildPoints, speed, carryingCapacity, 
                armyPoints, equipmentPoints)
            { InfantryStrength  = json["str_inf"].i, 
                RangedStrength= json["str_ran"].i,
                CavalryStrength = json["str_cav"].i,
                MonsterStrength = json["str_mon"].i
            };
        }
        
    }
}
