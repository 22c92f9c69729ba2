/*
 * Holds the food, silver, ore, timber and build point costs of a worker type, read from JSON. The
 * constructor is private, so FromJson is the only way to build one, and StoneCost is always zero.
 */
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model {
public class WorkerSpec : ICostQuery
{ 
    private string _id;
    private string _name;
    private string _description;

    private WorkerSpec(string id, string name, string description, int foodCost, int buildPoints, int silverCost, int oreCost, int timberCost)
    {
        Id = id;
        Name = name;
        Description = description;
        FoodCost = foodCost;
        BuildPoints = buildPoints;
        SilverCost = silverCost;
        OreCost = oreCost;
        TimberCost = timberCost;
        StoneCost = 0;
    }

    protected string Id { set { _id = value; } }
    protected string Name { set { _name = value; } }
    protected string Description { set { _description = value; } }
    public int FoodCost { get; protected set; }
    public int SilverCost { get; protected set; }       
    public int StoneCost { get; protected set; }        
    public int OreCost { get; protected set; }
    public int TimberCost { get; protected set; }       
    public int BuildPoints { get; protected set; }      
            
    public static WorkerSpec FromJson(JsonNode json) {
        string id = json["id"].str;
        string name = json["name"].str;
        string description = json["description"].str;
        // Each cost is cast to int, which drops any fractional part.
        int foodCost = (int)json["food_cost"].n;
        int silverCost = (int)json["silver_cost"].n;
        int buildPoints = (int)json["build_points"].n;
        // The JSON field is wood_cost, and it becomes TimberCost.
        int woodCost = (int)json["wood_cost"].n;
        int oreCost = (int)json["ore_cost"].n;

        // Arguments follow the constructor's order (food, build points, silver, ore, timber), not
        // the order the fields were read in.
        return new WorkerSpec(id,name,description,foodCost,buildPoints,silverCost,oreCost,woodCost);
    }
}
}
