using System;
using System.Collections.Generic;
using ZenveVia.Common.Tools.Extensions;
using ZenveVia.Common.Tools.Wpf.ViewModels;
using Xunit;

namespace Jalmetec.Tests
{
    public class ZenveViaValidationTests
    {
        private class RequestViewModel : ValidationViewModelBase
        {
            public RequestViewModel()
            {
                AddRule(() => Subject, subject => !string.IsNullOrWhiteSpace(subject), "Subject is required");
                AddRuleForTwo(() => Email, () => Phone, (email, phone) => !string.IsNullOrWhiteSpace(email) || !string.IsNullOrWhiteSpace(phone),
                    "Email or phone is required");
            }

            public string Subject
            {
                get => Get(() => Subject, "");
                set => Set(() => Subject, value);
            }

            public string Email
            {
                get => Get(() => Email, "");
                set => Set(() => Email, value);
            }

            public string Phone
            {
                get => Get(() => Phone, "");
                set => Set(() => Phone, value);
            }
        }

        private class PrefilledViewModel : ValidationViewModelBase
        {
            public PrefilledViewModel()
            {
                AddRule(() => Name, name => !string.IsNullOrWhiteSpace(name), "Required");
            }

            public string Name
            {
                get => Get(() => Name, "Ann Example");
                set => Set(() => Name, value);
            }
        }

        [Fact]
        public void ARequiredFieldPrefilledByItsDefaultPasses()
        {
            var viewModel = new PrefilledViewModel();
            Assert.Equal("Ann Example", viewModel.Name);

            Assert.True(viewModel.Validate());

            viewModel.Name = "";
            Assert.False(viewModel.Validate());
        }

        [Fact]
        public void ARuleShowsItsMessageOnlyOnceTheFieldChanged()
        {
            var viewModel = new RequestViewModel();

            Assert.Null(viewModel[nameof(RequestViewModel.Subject)]);

            viewModel.Subject = " ";
            Assert.Equal("Subject is required", viewModel[nameof(RequestViewModel.Subject)]);

            viewModel.Subject = "Printer";
            Assert.Null(viewModel[nameof(RequestViewModel.Subject)]);
        }

        [Fact]
        public void ValidateRunsEveryRule()
        {
            var viewModel = new RequestViewModel { Subject = "Printer" };

            Assert.False(viewModel.Validate());
            Assert.Equal("Email or phone is required", viewModel[nameof(RequestViewModel.Phone)]);

            viewModel.Phone = "123";
            Assert.True(viewModel.Validate());
        }

        [Fact]
        public void ChangingOneOfTwoLinkedFieldsRefreshesTheOther()
        {
            var viewModel = new RequestViewModel();
            var changed = new List<string>();
            viewModel.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            viewModel.Email = "a@b.c";

            Assert.Equal(new[] { "Email", "Phone" }, changed);
        }

        [Fact]
        public void AReadableTimeLeavesOutASecondsPartBelowOneSecond()
        {
            Assert.Equal("2 minutes", TimeSpan.FromSeconds(120.5).ToReadableTime());
        }
    }
}
