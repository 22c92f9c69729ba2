/*
 * Checks BuffService filtering and combining buffs loaded from table rows, and the chat reconnect
 * failsafe's limit and growing waits. The reconnect test resets the attempt count before and after
 * its run and unhooks its handler in finally, since the context is shared across the Engine
 * collection.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Service;
using Xunit;

namespace Belvevik.Tests
{
	[Collection("Engine")]
	public class KotrServiceTests
	{
		[Fact]
		public void BuffServiceQueriesAndCombinesTheLoadedBuffs()
		{
			var buffs = new BuffService(KotrSetup.Context);
			// CATEGORY, TYPE, OP, VALUE, PLAYER_ONLY, BUFF_ID, CAP as the static buff table has them
			buffs.LoadRow("0", "0", "0", "10", "1", "1", "25");
			// Both ATTACK rows (category 0) have cap 25; only the first is marked player only, and
			// that is the one the filtered query counts.
			buffs.LoadRow("0", "0", "0", "20", "0", "2", "25");
			buffs.LoadRow("3", "1", "1", "1.5", "0", "7", "null");
			buffs.LoadRow("3", "1", "1", "2", "0", "8", "null");

			Assert.Equal(2, buffs.GetBuffs(BuffCategories.ATTACK).Count);
			Assert.Equal(1, buffs.GetBuffs(BuffCategories.ATTACK, BuffTypes.SHRINE, true).Count);
			Assert.Null(buffs.GetBuffs(BuffCategories.HP)[0].Cap);
			// 10 + 20 = 30 is held to the cap of 25; limited to buff id 1, only its 10 counts.
			Assert.Equal(25f, buffs.CalcBuff(BuffCategories.ATTACK));
			Assert.Equal(10f, buffs.CalcBuff(BuffCategories.ATTACK, null, null, new List<int> { 1 }));
			// The HP rows, 1.5 and 2 under op 1, combine to 3, so they are not simply added.
			Assert.Equal(3f, buffs.CalcBuff(BuffCategories.HP, BuffTypes.EQUIPMENT));
			Assert.Equal(new Dictionary<BuffCategories, double> { { BuffCategories.ATTACK, 25 }, { BuffCategories.HP, 3 } }, buffs.GetBuffTotals(null));
		}

		[Fact]
		public void ChatReconnectsAtMostTenTimesWithGrowingWaits()
		{
			KotrContext ctx = KotrSetup.Context;
			ctx.Model.Kingdom = Kingdom.FromJson(KotrSetup.SyncJson()["kingdom"]);
			int maxed = 0;
			KotrContext.SimpleEvent onMax = () => maxed++;
			ctx.ResetConnectionAttempts();
			KotrContext.OnMaxRetriesDelegate += onMax;
			try
			{
				int connects = KotrSetup.Chat.Connects;
				Assert.Equal(1, ctx.ChatRetryInterval);
				// Five failures raise the wait from 1 to 7.
				for (int i = 0; i < 5; i++) ctx.ChatConnectFailsafe();
				Assert.Equal(7, ctx.ChatRetryInterval);
				for (int i = 0; i < 6; i++) ctx.ChatConnectFailsafe();

				// Eleven failsafe calls make only MAX_CHAT_RECONNECTIONS connects; the call past
				// the limit fires OnMaxRetriesDelegate once instead.
				Assert.Equal(connects + KotrContext.MAX_CHAT_RECONNECTIONS, KotrSetup.Chat.Connects);
				Assert.Equal(1, maxed);
				Assert.Equal(54, ctx.ChatRetryInterval);

				// ForceReconnect connects even after the limit, adding an eleventh connect.
				ctx.ForceReconnect();
				Assert.Equal(connects + 11, KotrSetup.Chat.Connects);
			}
			finally
			{
				KotrContext.OnMaxRetriesDelegate -= onMax;
				ctx.ResetConnectionAttempts();
			}
		}
	}
}
