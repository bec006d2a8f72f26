/*
 * Validators for form strings that report a problem through a supplied error callback and return
 * whether the input passed. The base class accepts everything. Subclasses check length bounds, an
 * '@' in an email, or that the string is not empty, and CompoundValidator runs a list of
 * validators in order. PasswordValidator wraps a compound that holds only the non-empty check.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace DrasaNia
{
    public class StringValidator 
    {
        /// <summary>
        /// Label used in error messages, as in "Password must be at least 4 characters".
        /// </summary>
        protected string stringName;

        private Action<string> showError;

        public StringValidator(Action<string> showError, string stringName)
        {
            this.stringName = stringName;
            this.showError = showError;
        }

        public virtual bool Validate(string str)
        {
            return true;
        }

        protected void ShowError(string error)
        {
            showError(error);
        }

    }

    public class CompoundValidator : StringValidator
    {
        private List<StringValidator> validators;

        public CompoundValidator(Action<string> showError, string stringName) : base(showError,stringName)
        {
            validators = new List<StringValidator>();
        }

        public void Add(StringValidator validator)
        {
            validators.Add(validator);
        }

        public override bool Validate(string str)
        {
            // All stops at the first failing validator, so later ones neither run nor report; an
            // empty list passes.
            return validators.All(validator => validator.Validate(str));
        }
    }

    public class StringLengthValidator : StringValidator
    {
        private int minLength;
        private int maxLength;

        public StringLengthValidator(Action<string> showError, string stringname, int minLength, int maxLength) : base(
            showError, stringname)
        {
            this.minLength = minLength;
            this.maxLength = maxLength;
        }

        public override bool Validate(string str)
        {
            // Bounds are inclusive: with 4..100, lengths 4 and 100 pass and 3 fails with the
            // minimum message. Expects a non-null string.
            if (str.Length < minLength)
            {
                ShowError(string.Format("{0} must be at least {1} characters", stringName, minLength));
                return false;
            }
            if (str.Length > maxLength)
            {
                ShowError(string.Format("{0} must be at most {1} characters", stringName, maxLength));
                return false;
            }
            return true;
        }
    }

    public class EmailValidator : StringValidator
    {
        public EmailValidator(Action<string> showError, string stringName) : base(showError, stringName)
        {
        }

        public override bool Validate(string str)
        {
            // Only the presence of '@' is checked, so "a@" passes and "ab" fails.
            var b = str.Contains("@");
            if (!b)
            {
                // This message does not use stringName.
                ShowError("Enter a valid email address");
            }
            return b;
        }
    }

    public class PasswordValidator : StringValidator
    {

        private CompoundValidator validator;
        public PasswordValidator(Action<string> showError, string stringName) : base(showError, stringName)
        {
            validator = new CompoundValidator(showError, stringName);
            validator.Add(new NonEmptyValidator(showError, stringName));
        }

        public override bool Validate(string str)
        {
            return validator.Validate(str);
        }
    }

    public class NonEmptyValidator : StringValidator
    {
        public NonEmptyValidator(Action<string> showError, string stringName) : base(showError, stringName)
        {}

        public override bool Validate(string str)
        {
            // Null and "" both fail, while strings made only of whitespace pass.
            if (string.IsNullOrEmpty(str))
            {
                ShowError(string.Format("{0} cannot be empty", stringName));
                return false;
            }
            return true;
        }
    }
}
