-- StrokePleb: the everyday customer's taste. Each criterion is a condition over the painting's score that,
-- when it holds, makes the customer dislike the painting and say one of its lines.
function initialize()
  addCriteria("score.originality < 0.2", { "I have beheld this one before.", "Is that not a copy of the one beside it?" })
  addCriteria("score.colorComplexity < 0.02", { "Rather dull, is it not?", "It craves some colour." })
end

bidDialogue = { "I like it! Wilt thou take my offer?", "That would look grand in my tower." }

function onEvaluatePainting(score, res)
  return res
end
