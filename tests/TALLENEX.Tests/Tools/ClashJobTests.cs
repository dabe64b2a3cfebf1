using System;
using System.Linq;
using System.Threading;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	public class ClashJobTests
	{
		/// <summary>
		/// Two columns that overlap by 100 and a third standing 50 clear of the second.
		/// </summary>
		private static SmallModel Frame(out Entity first, out Entity second, out Entity apart)
		{
			SmallModel small = new SmallModel();
			first = small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			second = small.AddBox("C2", new Vector3(100, 0, 0), 200, 200, 3000);
			apart = small.AddBox("C3", new Vector3(350, 0, 0), 200, 200, 3000);
			return small;
		}

		private static ClashJob Run(SmallModel small, bool overlap, double minimumDistance)
		{
			ClashJob job = new ClashJob(UnitsOfMeasurement.Metric);
			job.CheckOverlap = overlap;
			job.CheckMinimumDistance = minimumDistance > 0;
			job.MinimumDistance = minimumDistance;
			job.SelectionGroups.Add(new ClashGroup { GroupType = ClashGroup.SelectionGroupType.All, ModelIdentifier = small.Model.Identifier, SelfClash = true });
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				job.CompleteEvent += (sender, e) => done.Set();
				Assert.True(job.Start(small.Document));
				Assert.True(UIThreadTestFramework.PumpUntil(() => done.IsSet, TimeSpan.FromMinutes(1)));
			}
			Assert.Equal(ClashJob.ClashStatus.Completed, job.Status);
			return job;
		}

		[Fact]
		public void TwoOverlappingMembersGiveOneClash()
		{
			Entity first, second, apart;
			SmallModel small = Frame(out first, out second, out apart);

			ClashJob job = Run(small, true, 0);

			ClashResult clash = Assert.Single(job.Results);
			Assert.Equal(ClashResult.ResultType.Overlap, clash.Type);
			Assert.Equal(new[] { first, second }.OrderBy(e => e.GetHashCode()), new[] { clash.ObjectA, clash.ObjectB }.OrderBy(e => e.GetHashCode()));
		}

		[Fact]
		public void ARerunKeepsTheReviewOfAClashThatIsStillThere()
		{
			Entity first, second, apart;
			SmallModel small = Frame(out first, out second, out apart);
			ClashJob job = Run(small, true, 0);
			ClashResult reviewed = job.Results[0];
			reviewed.Status = ClashResult.ResultStatus.Resolved;
			reviewed.Notes = "moved in revision B";

			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				job.CompleteEvent += (sender, e) => done.Set();
				Assert.True(job.Start(small.Document));
				Assert.True(UIThreadTestFramework.PumpUntil(() => done.IsSet, TimeSpan.FromMinutes(1)));
			}

			ClashResult rerun = Assert.Single(job.Results);
			Assert.NotSame(reviewed, rerun);
			Assert.Equal(ClashResult.ResultStatus.Resolved, rerun.Status);
			Assert.Equal("moved in revision B", rerun.Notes);
			Assert.Equal(reviewed.Reference, rerun.Reference);
		}

		[Theory]
		[InlineData(30, true)]
		[InlineData(100, false)]
		public void AMinimumDistanceJobFlagsAMemberOnlyWhenItsGapIsWider(double minimumDistance, bool flagged)
		{
			Entity first, second, apart;
			SmallModel small = Frame(out first, out second, out apart);

			ClashJob job = Run(small, false, minimumDistance);

			Assert.Equal(flagged ? new[] { apart } : new Entity[0], job.Results.Where(r => r.Type == ClashResult.ResultType.MinimumDistance).Select(r => r.ObjectA).ToArray());
		}
	}
}
