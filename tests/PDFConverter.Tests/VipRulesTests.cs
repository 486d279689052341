/*
 * Checks rules behind the paid features: how the coupon countdown reports time and completes, the
 * result of a feedback post that does not succeed, how the retention tip splits a TimeSpan into
 * digit strings, and the address check used by the feedback dialog.
 */
using System;
using System.Collections.Generic;
using PDFConverter.Helper.TimeHelper;
using PDFConverter.Services;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using Xunit;

namespace PDFConverter.Tests
{
    public class VipRulesTests
    {
        [Fact]
        public void CouponCountdownReportsTimeLeftThenEndsOnce()
        {
            var timer = new CountdownTimer(TimeSpan.FromHours(1));
            var reported = new List<TimeSpan>();
            int completed = 0;
            timer.TimeChanged += reported.Add;
            timer.Completed += () => completed++;

            timer.Start(TimeSpan.FromMinutes(10));
            // The timer was started for 10 minutes and the tick time is 4 minutes ahead, leaving
            // about 6 minutes; the lower bound of 5.9 allows for the time that passes between
            // Start and the tick.
            timer.Tick(DateTime.UtcNow.AddMinutes(4));
            Assert.InRange(reported[0], TimeSpan.FromMinutes(5.9), TimeSpan.FromMinutes(6));
            Assert.Equal(0, completed);

            // a tick past the end reports zero and completes; later ticks say nothing
            timer.Tick(DateTime.UtcNow.AddMinutes(11));
            timer.Tick(DateTime.UtcNow.AddMinutes(12));
            // Apart from the first 6-minute report, there must be exactly one zero: the tick at 11
            // minutes reports zero, and the tick at 12 minutes adds nothing.
            Assert.Equal(new[] { TimeSpan.Zero }, reported.GetRange(1, reported.Count - 1));
            Assert.Equal(1, completed);

            // a stopped countdown reports nothing
            timer.Start(TimeSpan.FromMinutes(10));
            // The timer is stopped before the tick, so the completion count stays at 1.
            timer.Stop();
            timer.Tick(DateTime.UtcNow.AddMinutes(11));
            Assert.Equal(1, completed);
        }

        [Fact]
        public async System.Threading.Tasks.Task FeedbackIsNotReportedSentWhenTheServiceFails()
        {
            // The test expects false rather than an exception when the post does not succeed.
            Assert.False(await HttpCline.UserFeedBackPostMsg("#a#b#c", "user@example.com"));
        }

        [Fact]
        public void RetentionTipShowsTheTimeLeftAsDigits()
        {
            // The TimeSpan holds 0 days, 1 hour, 2 minutes, 3 seconds and 4 milliseconds; hours,
            // minutes and seconds become two digits and milliseconds become three.
            var tip = new VIPRetentionTipViewModel { LiveTime = new TimeSpan(0, 1, 2, 3, 4) };
            Assert.Equal(new[] { "01", "02", "03", "004" }, new[] { tip.FirstNum, tip.SecondNum, tip.ThirdNum, tip.FourthNum });
        }

        // The feedback dialog sends only with an address of this form (its empty-field checks show WPF prompts).
        [Fact]
        public void FeedbackTakesOnlyAWellFormedAddress()
        {
            // An underscore and a digit are accepted in the local part, while a domain without a
            // dot and an empty string are refused.
            Assert.True(SafityQuestViewModel.IsEmail("user_1@example.com"));
            Assert.False(SafityQuestViewModel.IsEmail("user@example"));
            Assert.False(SafityQuestViewModel.IsEmail(""));
        }
    }
}
