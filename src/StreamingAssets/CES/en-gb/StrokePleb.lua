-- StrokePleb: the everyday customer's taste. Each criterion is a condition over the painting's score that,
-- when it holds, makes the customer dislike the painting and say one of its lines.
function initialize()
  addCriteria("score.originality < 0.2", { "I have seen this one before.", "Is that not a copy of the one next to it?" })
  addCriteria("score.colorComplexity < 0.02", { "A bit dull, is it not?", "It needs some colour." })
end

bidDialogue = { "I like it! Will you take my offer?", "That would look grand in my hallway." }

function onEvaluatePainting(score, res)
  return res
end
