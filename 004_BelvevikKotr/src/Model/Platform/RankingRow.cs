/*
 * One ranking line holding a position, score, id and delta. FromJson reads the four fields from
 * JSON and flips the sign of the delta before storing it, so a "delta" of 3 is stored as -3 and -2
 * as 2, while position, score and id pass through unchanged.
 */
namespace Belvevik.Kotr.Model.Platform  
{
    public class RankingRow
    {
        public RankingRow(int position, int delta, float score, string id)        
        {
            this.Delta = delta;
            this.Position = position;
            this.Score = score;
            this.Id = id;
        }

        public int Position { get; protected set; }

        public int Delta { get; protected set; }

        public float Score { get; protected set; }

        public string Id { get; protected set; }

        public static RankingRow FromJson(JsonNode json)
        {
            int deltaValue = json.GetField("delta").i;
            int position = json.GetField("position").i;
            float score = json.GetField("score").f;
            string id = json.GetField("id").str;

            return new RankingRow(position, -deltaValue, score, id);
        }
    }
}
