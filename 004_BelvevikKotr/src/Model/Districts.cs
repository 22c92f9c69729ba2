/*
 * Builds the set of districts keyed by id from a JSON object whose keys are district ids. For each
 * entry, FromJson reads the shared fields and then picks a concrete class by substring match on
 * the _cls string. It builds a ContinuousProducer with its extra production fields, a Spawner, or
 * a plain District otherwise. DistrictDict returns the internal dictionary itself, so callers that
 * change it change this object.
 */
using Belvevik.Kotr.Context;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model{
    public class Districts{
        private Dictionary<string, District> _districts;

        public Dictionary<string, District> DistrictDict{ get{ return _districts; } }

        private Districts(Dictionary<string, District> districts){
            _districts = districts;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id rather than returning null.
        /// </summary>
        public District getDistrict(string id)
        {
            return _districts[id];
        }

        public static Districts FromJson(JsonNode json)
        {
            var districts = new Dictionary<string, District>();
            foreach(string d_id in json.keys)
            {
                string id = d_id;
                JsonNode district = json.GetField(d_id);
                
                string district_spec = district.GetField("district_spec").str;
                // These lists are passed through unfiltered; the District constructor drops any
                // entries that are not strings.
                var completed_upgrades = district.GetField("completed_upgrades").list;
                var damaged_upgrades = district.GetField("damaged_upgrades").list;
                // Cast to int, which truncates toward zero if the stored number is fractional; the
                // same applies to worker_efficiency.
                var num_workers = (int)district.GetField("num_workers").n;
                // worker_cap is optional and defaults to 0 when the field is missing.
                var worker_cap = 0;
                if(district.HasField("worker_cap"))
                   worker_cap = district.GetField ("worker_cap").i;
                var worker_efficiency = (int)district.GetField("worker_efficiency").n;

                District d = null;
                // The Producer test runs first, so a _cls containing both substrings becomes a
                // ContinuousProducer; anything matching neither becomes a plain District.
                if(district.GetField("_cls").str.Contains("District.Producer")){
                    var itemCount=district.GetField("item_count").d;
                    var itemCap =district.GetField("item_cap").i;
                    var productionPerMs=district.GetField("production_per_ms").d;
                    var dateModified=KotrContext.Instance.DateTimeFactory.Parse(district.GetField ("date_modified").str);
                    d=new ContinuousProducer(district_spec, completed_upgrades, damaged_upgrades, num_workers, worker_cap, worker_efficiency, itemCount, itemCap, productionPerMs,dateModified);
                }else if(district.GetField("_cls").str.Contains("District.Spawner")){
                    d=new Spawner(district_spec,completed_upgrades, damaged_upgrades, num_workers, worker_cap, worker_efficiency);
                }else{
                    d=new District(district_spec, completed_upgrades, damaged_upgrades, num_workers, worker_cap, worker_efficiency);
                }


                // Add throws ArgumentException if an id repeats, which stops the whole parse.
                districts.Add(id, d);
            }
            
            return new Districts(districts);
        }

    }
}
